/*
 * Maps one row of the velvobex_BinaryHolderEx table: a byte blob stored under a string key of up
 * to 256 characters, with its creation time.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portable.Database
{
    [Alias("velvobex_BinaryHolderEx")]
    public class BinaryHolder
    {
        [PrimaryKey]
        [StringLength(256)]
        public string Key { get; set; }
        
        [StringLength(2147483647)]
        public Byte[] Value { get; set; }

        public DateTime Created { get; set; }

    }
}
