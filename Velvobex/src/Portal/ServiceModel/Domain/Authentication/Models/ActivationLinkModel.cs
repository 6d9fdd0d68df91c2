/*
 * Carries an activation link id with three independent flags; nothing here checks how they
 * combine.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models
{
    public class ActivationLinkModel
    {
        public Guid ActivationLinkId { get; set; }

        public bool IsPasswordReset { get; set; }

        public bool SkipPasswordSet { get; set; }

        public bool CustomerActivationLink { get; set; }
    }
}
