/*
 * Builds a fixed approval workflow for assets as an array of states, one per status, each holding
 * the transitions that a named role may take to another status. Every transition can be narrowed
 * by a decommission filter and a criticality filter, marked Hidden, and carries an optional
 * Approval flag. The shown code only fills and exposes this table; the choice of which transitions
 * apply to a given asset and user is made by whatever reads States. The constructor sets States
 * once. Its public setter lets callers replace it later.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    /// <summary>
    /// This holds the fixed approval workflow: one entry per status, each listing who may move an
    /// asset on and to which status.
    /// </summary>
    public class AssetAuthorisationConfiguration
    {
        /// <summary>
        /// Filter on whether a transition applies to an asset being decommissioned. In Collected
        /// and Under_Review the Primary Contractor has two moves to Accepted, "Accept Changes" and
        /// "Approve Decommission", that differ only in their name and this filter.
        /// </summary>
        public enum AssetDecommission 
        { 
            /// <summary>
            /// All comes first, so it is 0 and is also the default for an unset field of this type;
            /// the property initialisers set it explicitly anyway.
            /// </summary>
            All, NonDecommissionOnly, DecommissionOnly 
        }

        /// <summary>
        /// Filter on asset criticality. It can route one action to different targets. In Accepted,
        /// the Maintenance Contractor's "Decommission" goes to Decommissioned for NonCriticalOnly
        /// but to Assured for CriticalOnly.
        /// </summary>
        public enum AssetCriticality 
        { 
            /// <summary>
            /// NonCriticalThatWasCritical is a value of its own, separate from NonCriticalOnly. The
            /// table uses it once, on the Technical Auditor's "Approve" in Assured, which targets
            /// Assured. The CriticalOnly "Approve" beside it targets Technically_Assured.
            /// </summary>
            All, CriticalOnly, NonCriticalOnly, NonCriticalThatWasCritical 
        }

        /// <summary>
        /// The json argument is never read, so every instance gets the same hard-coded table.
        /// </summary>
        public AssetAuthorisationConfiguration(string json)
        {
            // Six entries in this order: Active, Collected, Under_Review, Accepted, Assured,
            // Technically_Assured. They hold 6, 3, 3, 8, 9 and 5 transitions. Collected and
            // Under_Review have identical lists. Approval is true on forward moves and false on
            // rejects and revokes. It is left unset on Active's "Update Asset" and "Create or
            // Update Asset", and on every "Send for Technical Audit". Worked example under the
            // role and filter rule: a critical asset being decommissioned, in Accepted, for the
            // Maintenance Contractor. The "Approve" entry fails NonDecommissionOnly and the first
            // "Decommission" fails NonCriticalOnly. That leaves the two rejects and the
            // "Decommission" that targets Assured.
            States = new AssetAuthorisationState[]
            {
                new AssetAuthorisationState() 
                { 
                    // Active is the entry point. Its transitions are Hidden, which suggests they
                    // fire when an asset is created or updated rather than from a button.
                    Status = AssetStatus.Active, 
                    OwnerRole = "Asset Authorisation Data Collector", 
                    Transitions = new AssetStatusTransition[] 
                    {
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Data Collector", TargetStatus = AssetStatus.Collected, Name = "Create Asset", Approval = true, Hidden = true },
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Data Collector", TargetStatus = AssetStatus.Under_Review, Name = "Update Asset", Hidden = true },
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Collected, Name = "Create Asset", Approval = true, Hidden = true },
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Under_Review, Name = "Update Asset", Hidden = true },
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Accepted, Name = "Create or Update Asset", Hidden = true },
                        new AssetStatusTransition {  AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Accepted, Name = "Create or Update Asset", Hidden = true },
                    }
                },
                new AssetAuthorisationState()
                {
                    Status = AssetStatus.Collected,
                    OwnerRole = "Asset Authorisation Primary Contractor",
                    Transitions = new AssetStatusTransition[]
                    {
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Accepted, Name = "Accept Changes", Approval = true, Decommission = AssetDecommission.NonDecommissionOnly  },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Accepted, Name = "Approve Decommission", Approval = true, Decommission = AssetDecommission.DecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Active, Name = "Reject and Assign to Mobile Device", Approval = false, Hidden = true }
                    }
                },
                new AssetAuthorisationState()
                {
                    Status = AssetStatus.Under_Review,
                    OwnerRole = "Asset Authorisation Primary Contractor",
                    Transitions = new AssetStatusTransition[]
                    {
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Accepted, Name = "Accept Changes", Approval = true, Decommission = AssetDecommission.NonDecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Accepted, Name = "Approve Decommission", Approval = true, Decommission = AssetDecommission.DecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Active, Name = "Reject and Assign to Mobile Device", Approval = false, Hidden = true }
                    }
                },
                new AssetAuthorisationState()
                {
                    Status = AssetStatus.Accepted,
                    OwnerRole = "Asset Authorisation Maintenance Contractor",
                    Transitions = new AssetStatusTransition[]
                    {
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Active, Name = "Reject and Assign to Mobile Device", Approval = false, Hidden = true },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Under_Review, Name = "Revoke Authorisation and Revert to Review", Approval = false },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Collected, Name = "Reject and Revert to Collected", Approval = false },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Under_Review, Name = "Reject and Revert to Under Review", Approval = false },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Assured, Name = "Approve", Approval = true, Decommission = AssetDecommission.NonDecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Decommissioned, Name = "Decommission", Approval = true, Decommission = AssetDecommission.DecommissionOnly, Criticality =  AssetCriticality.NonCriticalOnly  },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Assured, Name = "Decommission", Approval = true, Decommission = AssetDecommission.DecommissionOnly, Criticality = AssetCriticality.CriticalOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Decommissioned, Name = "Decommission", Approval = true, Decommission = AssetDecommission.DecommissionOnly },
                    }
                },
                new AssetAuthorisationState()
                {
                    Status = AssetStatus.Assured,
                    OwnerRole = "Asset Authorisation Technical Auditor",
                    Transitions = new AssetStatusTransition[]
                    {
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Accepted, Name = "Revoke Assurance", Approval = false },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Under_Review, Name = "Revoke Assurance and Send for Review", Approval = false },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Accepted, Name = "Reject", Approval = false, Criticality = AssetCriticality.CriticalOnly},
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit", Decommission = AssetDecommission.NonDecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Data Collector", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit", Decommission = AssetDecommission.NonDecommissionOnly, Criticality = AssetCriticality.NonCriticalOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit", Decommission = AssetDecommission.NonDecommissionOnly, Criticality = AssetCriticality.NonCriticalOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Technically_Assured, Name = "Approve", Approval = true, Criticality = AssetCriticality.CriticalOnly, Decommission = AssetDecommission.NonDecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Assured, Name = "Approve", Approval = true, Criticality = AssetCriticality.NonCriticalThatWasCritical, Decommission = AssetDecommission.NonDecommissionOnly },
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Decommissioned, Name = "Decommission", Approval = true, Criticality = AssetCriticality.CriticalOnly, Decommission = AssetDecommission.DecommissionOnly },
                    }
                },
                new AssetAuthorisationState()
                {
                    Status = AssetStatus.Technically_Assured,
                    Transitions = new AssetStatusTransition[]
                    {
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Assured, Name = "Revoke Technical Assurance"},
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Technical Auditor", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit"},
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Data Collector", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit"},
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Primary Contractor", TargetStatus = AssetStatus.Active, Name = "Send for Technical Audit"},
                        new AssetStatusTransition { AvailableToRole = "Asset Authorisation Maintenance Contractor", TargetStatus = AssetStatus.Accepted, Name = "Revoke Assurance"}
                    }
                },
            };
        }

        /// <summary>
        /// OwnerRole names the role responsible for assets in this status. Technically_Assured sets
        /// none, so it is null there.
        /// </summary>
        public class AssetAuthorisationState
        {
            /// <summary>
            /// The key of the entry. Each status appears at most once in the table, so a lookup by
            /// status finds a single entry.
            /// </summary>
            public AssetStatus Status { get; set; }
            /// <summary>
            /// Listed in the order written. Names repeat inside one state: Accepted has three
            /// "Decommission" entries and Assured has three "Send for Technical Audit". A move is
            /// therefore identified by its role, filters and target together, not by Name alone.
            /// </summary>
            public AssetStatusTransition[] Transitions { get; set; }
            /// <summary>
            /// Uses the same role strings as AvailableToRole. Active is owned by the Data
            /// Collector, Collected and Under_Review by the Primary Contractor, Accepted by the
            /// Maintenance Contractor and Assured by the Technical Auditor.
            /// </summary>
            public string OwnerRole { get; set; }
        }

        /// <summary>
        /// A transition applies only when the role matches and the asset fits the Criticality and
        /// Decommission filters. Both filters default to All, which means no restriction.
        /// </summary>
        public class AssetStatusTransition
        {
            /// <summary>
            /// The role name is written out in full in every entry. Renaming a role means editing
            /// each transition and each OwnerRole that uses it.
            /// </summary>
            public string AvailableToRole { get; set; }
            /// <summary>
            /// This need not differ from the state's own status: Assured has an "Approve" that
            /// targets Assured. It may also be Decommissioned, which has no entry of its own and so
            /// no moves out.
            /// </summary>
            public AssetStatus TargetStatus { get; set; }
            /// <summary>
            /// A display label, not a key. The same label can lead to different targets, such as
            /// "Decommission" to Decommissioned or to Assured depending on criticality.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// This is nullable so that a transition can leave approval unset, as the
            /// Technically_Assured moves do.
            /// </summary>
            public bool? Approval { get; set; }
            /// <summary>
            /// All means the transition matches assets of any criticality. It is the value left on
            /// every transition that does not set Criticality.
            /// </summary>
            public AssetCriticality Criticality { get; set; } = AssetCriticality.All;
            /// <summary>
            /// All means the transition matches whether or not the asset is being decommissioned.
            /// It is the value kept by every transition that does not set Decommission, including
            /// all of Technically_Assured's moves.
            /// </summary>
            public AssetDecommission Decommission { get; set; } = AssetDecommission.All;
            /// <summary>
            /// Set true on all six Active transitions and on the three "Reject and Assign to Mobile
            /// Device" moves in Collected, Under_Review and Accepted. Every other entry keeps
            /// false.
            /// </summary>
            public bool Hidden { get; set; } = false;
            /// <summary>
            /// No transition in the table sets this, so it is always false as configured.
            /// </summary>
            public bool UnavailableForTechnicalAudit { get; set; } = false;
        }

        /// <summary>
        /// Statuses missing from this array, such as Decommissioned, have no outgoing transitions.
        /// </summary>
        public AssetAuthorisationState[] States { get; set; }
    }
}
