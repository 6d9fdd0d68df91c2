/*
 * Declares key-value string settings, read with or without a default and written by key.
 */
namespace Velvobex.Portal.SyncEngine.Interfaces.Repository
{
    public interface ISettingRepository
    {
        string GetSetting(string key);
        
        string GetSetting(string key, string defaultValue);
        
        void SetSetting(string key, string value);
    }
}
