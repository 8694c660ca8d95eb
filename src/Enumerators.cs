namespace WEntSchedulerBL
{
    public static class Enumerators
    {
        /// <summary>
        /// Mail operations whose IDs GetExtOperations joins into a comma-separated list.
        /// </summary>
        public enum MailOperation
        {
            WBS_DelayNotification,
            WrenchAlerts,
            GuidedWorkFlowAlerts,
            CorrespondenceNotification,
            UnGuidedWorkFlowAlerts,
            WorkflowEscalations,
            MOM_Escalations,
            Budget_Overspend,
            Transmittal_Acknowledgement,
            TimesheetApproval
        }
    }
}
