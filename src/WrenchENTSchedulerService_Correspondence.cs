/*
 * Runs as a Windows service that, on a repeating timer, starts one batch of scheduled
 * correspondence tasks. The constructor prepares the event log, reads the run interval from
 * SCHEDULER_TYPE_MASTER and builds the timer, and OnStart starts it. Each tick stops the timer and
 * calls CallProcessFunctions. That method loads the list of correspondence field names from
 * SCHEDULER_PROPERTY and the task flags from SCHEDULER_CONFIG, sets to 0 every flag column that is
 * not listed, and hands the filtered DataSet to CTools.CallProcessFunctions. The timer is then
 * restarted unless OnPause or OnStop has set bTimerStopped. The timer, that flag, the event log
 * and the sLogMessage field are shared by these methods, and most calls write one or more event
 * log entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using System.Configuration;

using WEntSchedulerBL;
using System.ComponentModel;
using System.Windows.Forms;
using Nucleus_GW.CommonDataBase;

using System.Data;

namespace WrenchEpcScheduler 
{
    /// <summary>
    /// The constructor must call InitializeComponent before InitService, because InitService sets
    /// properties on evgSchedulerLog and InitializeComponent is what creates that object.
    /// </summary>
    public class WrenchENTSchedulerService_Correspondence : ServiceBase
    {
        /// <summary>
        /// Created in InitService, so OnStart, OnStop, OnPause, OnContinue and the tick handler all
        /// depend on the constructor having finished.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// 3,600,000 milliseconds is one hour. It serves both as the default interval and as the
        /// multiplier for whole hours.
        /// </summary>
        private int iOneHourValue = 3600000;
        /// <summary>
        /// Created by InitializeComponent. Its Source and Log are then set again in InitService.
        /// </summary>
        System.Diagnostics.EventLog evgSchedulerLog;
        /// <summary>
        /// GetAutoSchedulerConfig and GetSchedulerProperty reset this field and write it to the
        /// log. CallProcessFunctions declares a local with the same name that hides it, so its
        /// messages stay separate.
        /// </summary>
        private string sLogMessage = "";
        /// <summary>
        /// Set by OnPause and OnStop, cleared by OnContinue, so a run still in progress does not
        /// restart the timer.
        /// </summary>
        private bool bTimerStopped = false;


        #region A_Temp_Variables
        /// <summary>
        /// GetExtOperations reads the flags in this region that are marked External, plus
        /// bBudgetUtilizationNotification_auto and bAllotherMailsExternal_auto, to build its list
        /// of operation ids. Every flag starts false.
        /// </summary>
        bool bAllotherMailsExternal_auto = false;
        bool bAutoInitiation_auto = false;
        bool bClrTemp_auto = false;
        bool bDelExpMail_auto = false;
        bool bFetchCorrespodence_auto = false;
        bool bObsolete_auto = false;
        bool bProcessReplicationRequests_auto = false;
        bool bPublish2PDF_auto = false;
        bool bSendCorrNotifications_auto = false;
        bool bSendCorrNotificationsExternal_auto = false;
        bool bSendExternalMails_auto = false;
        bool bSendGuidedWorkflowAlerts_auto = false;
        bool bSendGuidedWorkflowAlertsExternal_auto = false;
        bool bSendMomEscalations_auto = false;
        bool bSendMomEscalationsExternal_auto = false;
        bool bSendUnGuidedWorkflowAlerts_auto = false;
        bool bSendUnGuidedWorkflowAlertsExternal_auto = false;
        bool bSendWBSAlerts_auto = false;
        bool bSendWBSAlertsExternal_auto = false;
        bool bSendWBSDelayNotifications_auto = false;
        bool bSendWBSDelayNotificationsExternal_auto = false;
        bool bWorkflowEscalations_auto = false;
        bool bWorkflowEscalationsExternal_auto = false;
        bool bBudgetUtilizationNotification_auto = false;
        bool bWDriveSecurity_auto = false;
        bool bGenerateThumbNails_auto = false;
        bool bAutoArchiveSentMails_auto = false;
        bool bWorkflowAutoSend_auto = false;
        bool bWorkflowPlanFinishAlerts_auto = false;
        bool bBlueBeamAlert_Auto = false;
        bool bTransmittalAgeingDaysAlert_Auto = false;
        bool bTransmittalAgeingDaysAlertExternal_Auto = false;
        bool bTimesheetApprovalAlertExternalAuto = false;
        bool bTimesheetApprovalAlertInternalAuto = false;

        bool bSEND_AUTO_ISSUE_REMINDER = false;
        bool bSEND_AUTO_NCR_QUALITY_REMINDER = false;
        bool bSEND_AUTO_NCR_SAFTEY_REMINDER = false;
        bool bSEND_AUTO_SNAG_REMINDER = false;
        bool bSEND_AUTO_RISK_REMINDER = false;
        bool bSEND_AUTO_ISSUE_ESCALATION = false;
        bool bSEND_AUTO_NCR_QUALITY_ESCALATION = false;
        bool bSEND_AUTO_NCR_SAFTEY_ESCALATION = false;
        bool bSEND_AUTO_SNAG_ESCALATION = false;
        bool bSEND_AUTO_RISK_ESCALATION = false;

        bool bSEND_AUTO_LOGIN_EXPIRY_REMINDER = false;
        bool bSEND_ATUTO_TENDER_CLOSING_MAIL = false;
        bool bSEND_AUTO_BID_OPENING_MAIL = false;
        bool bSEND_AUTO_TENDER_SUBMISSION_REMINDER = false;
        bool bSEND_AUTO_REVERSE_BIDDING_REMINDER = false;

        #endregion

        /// <summary>
        /// If anything here throws, the exception leaves the constructor and Main never reaches
        /// ServiceBase.Run.
        /// </summary>
        public WrenchENTSchedulerService_Correspondence()
        {
            this.InitializeComponent();
            
            // File.AppendAllText creates service_error_log.txt in the executable's folder if it
            // does not exist yet. If that folder cannot be written to, it throws and construction
            // stops.
            File.AppendAllText(Application.StartupPath + @"\service_error_log.txt", "Line No - 73  ->   WrenchENTSchedulerService_Correspondence - " + DateTime.Now.ToString() + Environment.NewLine);
            // Replaces the name that InitializeComponent set with the value of the ServiceName key
            // in the application config file.
            this.ServiceName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];
            File.AppendAllText(Application.StartupPath + @"\service_error_log.txt", "Line No - 75  ->   WrenchENTSchedulerService_Correspondence 1- " + DateTime.Now.ToString() + Environment.NewLine);
            // InitService rethrows every exception, so a failure to create the event source or to
            // set the timer interval stops construction.
            InitService();

        }
        /// <summary>
        /// Returns nothing. The only result is the filtered flag set passed to
        /// CTools.CallProcessFunctions, plus event log entries. It catches every exception from its
        /// own body, so the tick handler always gets control back.
        /// </summary>
        public void CallProcessFunctions()
        {
            // DoDsAuto receives the flags from SCHEDULER_CONFIG, DoDsSchedProp receives the
            // correspondence property rows, and oDsTemp is the copy whose columns get set to 0.
            DataSet DoDsAuto = new DataSet();
            DataSet DoDsSchedProp = new DataSet();
            DataSet oDsTemp = new DataSet();


            // Each helper returns 1 on success and -1 on failure.
            int iResult = -1;
            int iResult1 = 0;
            string sErr = "";
            string[] Querys = new string[1];
            string sLogMessage = "";
            SchedulerTools oTools = null;
            DataSet oDs = new DataSet();

            Nucleus_GateWay oNuc = new Nucleus_GateWay();
            Enumerators.MailOperation bIsExternalOperation = Enumerators.MailOperation.WBS_DelayNotification;
            NucleusEnumerators.ReturnCode_Nucleus enRC = NucleusEnumerators.ReturnCode_Nucleus.Failure;
            List<string> sAttachments = new List<string>();
            string sOperation = string.Empty;

            int iMatchFlag = 0;


            try
            {

                // The property list is loaded first. If that fails or returns no rows,
                // SCHEDULER_CONFIG is never read, and the else branch logs the failure.
                iResult = GetSchedulerProperty(ref DoDsSchedProp, ref sErr);
                if (iResult == 1 && DoDsSchedProp != null && DoDsSchedProp.Tables.Count > 0 && DoDsSchedProp.Tables[0].Rows.Count > 0)
                {
                    #region IS ACTIVE FLAGS
                    iResult = GetAutoSchedulerConfig(ref DoDsAuto, ref sErr);
                    if (iResult == 1 && DoDsAuto != null && DoDsAuto.Tables.Count > 0 && DoDsAuto.Tables[0].Rows.Count > 0)
                    {
                        // The zeroing is done on a copy, so the column names scanned in DoDsAuto
                        // stay the same while the copy is changed.
                        oDsTemp = DoDsAuto.Copy();
                        // For each config column, every property row is checked for a FIELD_NAME
                        // equal to the column name, using case-sensitive string equality. For
                        // example, if SCHEDULER_PROPERTY lists only FETCH_CORR_AUTO and
                        // PUBLISH_PDF_AUTO, then CLR_TEMP_AUTO and every other column are set to 0
                        // in all rows, and only those two keep their database values.
                        for (int iColCount = 0; iColCount < DoDsAuto.Tables[0].Columns.Count; iColCount++)
                        {
                            for (int iIsActiveCount = 0; iIsActiveCount < DoDsSchedProp.Tables[0].Rows.Count; iIsActiveCount++)
                            {
                                if (DoDsAuto.Tables[0].Columns[iColCount].ColumnName == DoDsSchedProp.Tables[0].Rows[iIsActiveCount]["FIELD_NAME"].ToString())
                                {
                                    iMatchFlag = 1;
                                }

                            }
                            // No property row named this column, so the column is switched off in
                            // every row of the copy.
                            if (iMatchFlag == 0)
                            {
                                for (int i = 0; i < oDsTemp.Tables[0].Rows.Count; i++)
                                {
                                    oDsTemp.Tables[0].Rows[i][DoDsAuto.Tables[0].Columns[iColCount].ColumnName] = 0;
                                }
                                // Marks the changed rows as unchanged, so the copy looks like
                                // freshly loaded data to whatever receives it.
                                oDsTemp.AcceptChanges();
                            }
                            // Reset for the next column. Without this, once one column matched,
                            // every later column would also be kept.
                            iMatchFlag = 0;
                        }
                        WEntSchedulerBL.CTools oCTools = new CTools();
                        // The business layer receives only the flags that belong to the
                        // correspondence category and runs the tasks from there.
                        iResult = oCTools.CallProcessFunctions(ref oDsTemp, ref sErr);
                    }
                    #endregion

                }
                else
                {
                    // This text stays in the local sLogMessage, so the finally block writes it a
                    // second time together with the completion line.
                    sLogMessage += "Fetching Data from SCHEDULER_PROPERTY table is failed. \n";
                    sLogMessage += "\n";
                    evgSchedulerLog.WriteEntry(sLogMessage);
                }

            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Its message only reaches the event log through
                // the finally block.
                sLogMessage = sLogMessage + "Error : " + ex.Message + "\n";
            }
            finally
            {
                // Runs on every path, so each call writes at least one entry. The helpers called
                // above write their own entries as well.
                sLogMessage = sLogMessage + "Scheduler program completed at : " + DateTime.Now.ToString() + "\n";
                sLogMessage += "\n";
                evgSchedulerLog.WriteEntry(sLogMessage);
            }
        }
        /// <summary>
        /// InitService has already set the interval and the handler. The first run happens one
        /// interval after the start, not right away.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Start();
        }
        /// <summary>
        /// The flag is set before the timer is disabled, so a run that is still in progress sees it
        /// and does not restart the timer.
        /// </summary>
        protected override void OnStop()
        {
            bTimerStopped = true;
            timer.AutoReset = false;
            timer.Enabled = false;
        }
        /// <summary>
        /// A tick that is running when the pause comes still finishes its run, but it leaves the
        /// timer stopped.
        /// </summary>
        protected override void OnPause()
        {
            bTimerStopped = true;
            timer.Stop();
        }
        /// <summary>
        /// The next run starts one full interval after continuing, not at the time the paused
        /// countdown would have ended.
        /// </summary>
        protected override void OnContinue()
        {
            bTimerStopped = false;
            timer.Start();
        }

        /// <summary>
        /// Returns 1 only when SchedulerTools.GetData returns 1, and -1 otherwise, including when
        /// an exception is caught. The finally block writes an event log entry even on success.
        /// </summary>
        private int GetAutoSchedulerConfig(ref DataSet oDsCS, ref string sErr)
        {
            int RC = -1;
            string[] sQry = new string[1];
            SchedulerTools oTools = null;
            // Clears the shared field so the entry holds only this call's text.
            sLogMessage = "";
            try
            {
                // Every column is wrapped in ISNULL(...,0), so no flag comes back null. Each alias
                // must equal a FIELD_NAME in SCHEDULER_PROPERTY exactly, or CallProcessFunctions
                // sets that column to 0. The leading "*," is part of the string format given to
                // SchedulerTools.GetData, as in every query in this file.
                sQry[0] = "*,SELECT ISNULL(ALL_OTHER_MAILS_EXT_AUTO,0) ALL_OTHER_MAILS_EXT_AUTO, ISNULL(AUTO_INITIATION_AUTO,0) AUTO_INITIATION_AUTO, ISNULL(CLR_TEMP_AUTO,0) CLR_TEMP_AUTO, " +
                            "ISNULL(DEL_EXP_MAIL_AUTO,0) DEL_EXP_MAIL_AUTO, ISNULL(FETCH_CORR_AUTO,0) FETCH_CORR_AUTO,ISNULL(OBSOLETE_AUTO,0) OBSOLETE_AUTO, " +
                            "ISNULL(PROCESS_REPLICATION_REQUESTS_AUTO,0) PROCESS_REPLICATION_REQUESTS_AUTO, ISNULL(PUBLISH_PDF_AUTO,0) PUBLISH_PDF_AUTO, " +
                            "ISNULL(SEND_CORR_NOTIFICATIONS_AUTO,0) SEND_CORR_NOTIFICATIONS_AUTO,ISNULL(SEND_CORR_NOTIFICATIONS_EXT_AUTO,0) SEND_CORR_NOTIFICATIONS_EXT_AUTO, " +
                            "ISNULL(SEND_GUIDED_WF_ALERTS_AUTO,0) SEND_GUIDED_WF_ALERTS_AUTO, ISNULL(SEND_GUIDED_WF_ALERTS_EXT_AUTO,0) SEND_GUIDED_WF_ALERTS_EXT_AUTO, " +
                            "ISNULL(SEND_MOM_ESCALATIONS_AUTO,0) SEND_MOM_ESCALATIONS_AUTO, ISNULL(SEND_MOM_ESCALATIONS_EXT_AUTO,0) SEND_MOM_ESCALATIONS_EXT_AUTO, " +
                            "ISNULL(SEND_UNGUIDED_WF_ALERTS_AUTO,0) SEND_UNGUIDED_WF_ALERTS_AUTO, ISNULL(SEND_UNGUIDED_WF_ALERTS_EXT_AUTO,0) SEND_UNGUIDED_WF_ALERTS_EXT_AUTO," +
                            "ISNULL(SEND_WBS_ALERTS_AUTO,0) SEND_WBS_ALERTS_AUTO, ISNULL(SEND_WBS_ALERTS_EXT_AUTO,0) SEND_WBS_ALERTS_EXT_AUTO," +
                            "ISNULL(SEND_WBS_DELAY_NOTIFICATIONS_AUTO,0) SEND_WBS_DELAY_NOTIFICATIONS_AUTO, " +
                            "ISNULL(SEND_WBS_DELAY_NOTIFICATIONS_EXT_AUTO,0) SEND_WBS_DELAY_NOTIFICATIONS_EXT_AUTO, ISNULL(WF_ESCALATIONS_AUTO,0) WF_ESCALATIONS_AUTO, " +
                            "ISNULL(WF_ESCALATIONS_EXT_AUTO,0) WF_ESCALATIONS_EXT_AUTO, ISNULL(BUDGET_UTILIZATION_NOTIFICATION_AUTO,0) BUDGET_UTILIZATION_NOTIFICATION_AUTO, " +
                            "ISNULL(WDRIVE_SECURITY_AUTO,0) WDRIVE_SECURITY_AUTO, ISNULL(GENERATE_THUMBNAILS_AUTO,0) GENERATE_THUMBNAILS_AUTO," +
                            "ISNULL(AUTO_ARCHIVE_SENT_MAILS_AUTO,0) AUTO_ARCHIVE_SENT_MAILS_AUTO, ISNULL(WF_PLAN_FINISH_ALERT_AUTO,0) WF_PLAN_FINISH_ALERT_AUTO, " +
                             "ISNULL(WF_AUTO_SEND_AUTO,0) WF_AUTO_SEND_AUTO," +
                            "ISNULL(LIVE_COMMENTING_EXPIRY_ALERT_AUTO,0) LIVE_COMMENTING_EXPIRY_ALERT_AUTO ," +
                            "ISNULL(SEND_CORR_REMINDERS_AUTO,0) SEND_CORR_REMINDERS_AUTO," +
                            "ISNULL(WBS_PROGRESS_UPDATE_AUTO,0) WBS_PROGRESS_UPDATE_AUTO," +
                            "ISNULL(TRANSMIITAL_AGEING_DAYS_ALERT_AUTO,0) TRANSMIITAL_AGEING_DAYS_ALERT_AUTO," +
                            "ISNULL(TRANSMIITAL_AGEING_DAYS_ALERT_EXT_AUTO,0) TRANSMIITAL_AGEING_DAYS_ALERT_EXT_AUTO,ISNULL(TIMESHEET_APPROVAL_ALERT_INT_AUTO,0) TIMESHEET_APPROVAL_ALERT_INT_AUTO," +
                            "ISNULL(TIMESHEET_APPROVAL_ALERT_EXT_AUTO,0) TIMESHEET_APPROVAL_ALERT_EXT_AUTO" +
                             ", ISNULL(SEND_AUTO_ISSUE_REMINDER,0) SEND_AUTO_ISSUE_REMINDER" +
                             ", ISNULL(SEND_AUTO_NCR_QUALITY_REMINDER,0) SEND_AUTO_NCR_QUALITY_REMINDER" +
                             ", ISNULL(SEND_AUTO_NCR_SAFTEY_REMINDER,0) SEND_AUTO_NCR_SAFTEY_REMINDER" +
                             ", ISNULL(SEND_AUTO_SNAG_REMINDER,0)SEND_AUTO_SNAG_REMINDER" +
                             ", ISNULL(SEND_AUTO_RISK_REMINDER,0)SEND_AUTO_RISK_REMINDER" +
                             ", ISNULL(SEND_AUTO_ISSUE_ESCALATION,0)SEND_AUTO_ISSUE_ESCALATION" +
                             ", ISNULL(SEND_AUTO_NCR_QUALITY_ESCALATION,0)SEND_AUTO_NCR_QUALITY_ESCALATION" +
                             ", ISNULL(SEND_AUTO_NCR_SAFTEY_ESCALATION,0)SEND_AUTO_NCR_SAFTEY_ESCALATION" +
                             ", ISNULL(SEND_AUTO_SNAG_ESCALATION,0)SEND_AUTO_SNAG_ESCALATION" +
                             ", ISNULL(SEND_AUTO_RISK_ESCALATION,0)SEND_AUTO_RISK_ESCALATION" +
                             ", ISNULL(LOGIN_EXPIRY_ALERT_AUTO,0) LOGIN_EXPIRY_ALERT_AUTO" +
                             ", ISNULL(TENDER_CLOSING_MAIL_AUTO,0) TENDER_CLOSING_MAIL_AUTO" +
                             ", ISNULL(BID_OPENING_MAIL_AUTO,0) BID_OPENING_MAIL_AUTO" +
                             ", ISNULL(TENDER_SUBMISSION_REMINDER_AUTO,0) TENDER_SUBMISSION_REMINDER_AUTO" +
                             ", ISNULL(REV_BID_REMINDER_AUTO,0) REV_BID_REMINDER_AUTO" +
                             ", ISNULL(SEND_AUTO_DELIGATION_COMPLETION_NOTIFICATION,0) SEND_AUTO_DELIGATION_COMPLETION_NOTIFICATION" +
                             ", ISNULL(AUTO_RESCHEDULE,0) AUTO_RESCHEDULE" +
                             ", ISNULL(AUTO_UPDATE_DELIVERABLE_PLAN,0) AUTO_UPDATE_DELIVERABLE_PLAN" +
                             ", ISNULL(SEND_AUTO_ESCALATION_MEETING_DELAYED,0) SEND_AUTO_ESCALATION_MEETING_DELAYED" +
                             ", ISNULL(SEND_AUTO_REMAINDER_MEETING_PENDING,0) SEND_AUTO_REMAINDER_MEETING_PENDING" +
                             ", ISNULL(SEND_AUTO_REMAINDER_MEETING_CLOSED,0) SEND_AUTO_REMAINDER_MEETING_CLOSED" +
                             ", ISNULL(SEND_AUTO_RELEASE_NOTIFICATIONS,0) SEND_AUTO_RELEASE_NOTIFICATIONS" +
                             ", ISNULL(QUANTITY_SUBMISSION_DATE_REMINDER,0) QUANTITY_SUBMISSION_DATE_REMINDER" +
                             ", ISNULL(LICENSE_EXPIRY_REMINDER,0) LICENSE_EXPIRY_REMINDER" +
                            " FROM SCHEDULER_CONFIG";

                // Initiating the Wrench BL object.
                oTools = new SchedulerTools();

                // Fetching Data from Database.
                if (oTools.GetData(sQry, ref oDsCS, ref sErr) == 1)
                {
                    // Success depends only on the GetData return code. A query that returns zero
                    // rows still yields 1, and the caller checks the row count itself.
                    RC = 1;
                }
            }
            catch (Exception ex)
            {
                // sErr keeps whatever GetData wrote, and the exception text goes only to the event
                // log.
                RC = -1;
                sLogMessage = sLogMessage + "Error : " + ex.Message + "\n";
            }
            finally
            {
                // This completion line is written on both success and failure, and does not mean
                // the scheduled tasks have run.
                sLogMessage = sLogMessage + "Scheduler program completed at : " + DateTime.Now.ToString() + "\n";
                sLogMessage += "\n";
                evgSchedulerLog.WriteEntry(sLogMessage);
            }
            // Returns 1 only when GetData returned 1, and -1 otherwise.
            return RC;
        }


        /// <summary>
        /// Loads the properties whose category in SCHEDULER_TYPE_MASTER is named Correspondence.
        /// Because of the inner join, properties without such a category are left out. The caller
        /// uses only FIELD_NAME from these rows.
        /// </summary>
        private int GetSchedulerProperty(ref DataSet oDsSched, ref string sErr)
        {
            int RC = -1;
            string[] sQry = new string[1];
            SchedulerTools oTools = null;
            sLogMessage = "";
            try
            {
                // The \r\n sequences are only whitespace inside the SQL text.
                sQry[0] = "*,select  sp.SCHEDULER_PROPERTY_ID,sp.CATEGORY_ID,sp.PROPERTY_NAME,sp.FIELD_NAME \r\n" +
                              "from SCHEDULER_PROPERTY sp \r\n" +
                              "inner join SCHEDULER_TYPE_MASTER st " +
                              "on st.category_id=sp.category_id and st.CATEGORY_NAME='Correspondence'";

                // Initiating the Wrench BL object.
                oTools = new SchedulerTools();

                // Fetching Data from Database.
                if (oTools.GetData(sQry, ref oDsSched, ref sErr) == 1)
                {
                    // As in GetAutoSchedulerConfig, zero rows still count as success here, and
                    // CallProcessFunctions checks the row count.
                    RC = 1;
                }
            }
            catch (Exception ex)
            {
                RC = -1;
                sLogMessage = sLogMessage + "Error : " + ex.Message + "\n";
            }
            finally
            {
                sLogMessage = sLogMessage + "Scheduler program completed at : " + DateTime.Now.ToString() + "\n";
                sLogMessage += "\n";
                evgSchedulerLog.WriteEntry(sLogMessage);
            }
            return RC;
        }

        /// <summary>
        /// Builds a comma-separated list of mail operation ids, in the fixed order of the checks
        /// below, from the External flags. It writes to sOpertaions only when the list is not
        /// empty, so otherwise the caller's value stays as it was. For example, with only
        /// bSendWBSAlertsExternal_auto and bSendMomEscalationsExternal_auto true, the result is the
        /// WrenchAlerts id, a comma, then the MOM_Escalations id.
        /// </summary>
        private void GetExtOperations(ref string sOpertaions)
        {
            string sTemp = string.Empty,
            sQry = string.Empty, sErr = string.Empty;
            string sExtOperations = string.Empty;
            SchedulerTools oTools = null;
            DataSet oDs = null;
            string[] sArrQry = null;
            try
            {
                // The first id is assigned with no comma. Each later block adds a comma only when
                // the list already holds something, so the result never starts with a comma.
                if (bSendWBSDelayNotificationsExternal_auto)
                    sExtOperations = Convert.ToString((int)Enumerators.MailOperation.WBS_DelayNotification);//WBS Notification Ext

                if (bSendWBSAlertsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.WrenchAlerts);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.WrenchAlerts);
                }

                if (bSendGuidedWorkflowAlertsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.GuidedWorkFlowAlerts);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.GuidedWorkFlowAlerts);
                }


                if (bSendCorrNotificationsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.CorrespondenceNotification);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.CorrespondenceNotification);
                }

                if (bSendUnGuidedWorkflowAlertsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.UnGuidedWorkFlowAlerts);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.UnGuidedWorkFlowAlerts);
                }

                if (bWorkflowEscalationsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.WorkflowEscalations);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.WorkflowEscalations);
                }

                if (bSendMomEscalationsExternal_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.MOM_Escalations);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.MOM_Escalations);
                }

                if (bBudgetUtilizationNotification_auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.Budget_Overspend);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.Budget_Overspend);
                }

                if (bTransmittalAgeingDaysAlertExternal_Auto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.Transmittal_Acknowledgement);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.Transmittal_Acknowledgement);
                }

                if (bTimesheetApprovalAlertExternalAuto)
                {
                    if (sExtOperations.Length == 0)
                        sExtOperations = Convert.ToString((int)Enumerators.MailOperation.TimesheetApproval);
                    else
                        sExtOperations = sExtOperations + "," + Convert.ToString((int)Enumerators.MailOperation.TimesheetApproval);
                }

                // Adds every OPERATION_ID that the query returns. It does not check whether a flag
                // above already added the same id.
                if (bAllotherMailsExternal_auto)
                {
                    oDs = new DataSet();
                    sArrQry = new string[1];

                    // The ids in the NOT IN list are left out of the result.
                    sArrQry[0] = "*,SELECT OPERATION_ID FROM MAIL_OPERATIONS WHERE OPERATION_ID NOT IN(23,24,16,17,18)";


                    oTools = new SchedulerTools();

                    // Fetching Data from Database.
                    if (oTools.GetData(sArrQry, ref oDs, ref sErr) == 1)
                    {
                        // A failed query or an empty table adds nothing and raises no error.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                            {
                                if (sExtOperations.Length == 0)
                                    sExtOperations = oDs.Tables[0].Rows[i]["OPERATION_ID"].ToString();
                                else
                                    sExtOperations = sExtOperations + "," + oDs.Tables[0].Rows[i]["OPERATION_ID"].ToString();
                            }
                        }
                    }
                }

                // An empty result leaves the caller's string unchanged.
                if (sExtOperations.Length > 0)
                    sOpertaions = sExtOperations;
            }
            catch (Exception ex)
            {
                // The error is only logged. If the exception happens before the assignment above,
                // sOpertaions keeps its old value.
                sTemp = sTemp + "Error : " + ex.Message + "\n";
            }
            finally
            {
                oTools = null;
                sArrQry = null;
                oDs = null;
                // As with the other helpers, every call writes one event log entry, with or
                // without an error.
                sTemp = sTemp + "Scheduler program completed at : " + DateTime.Now.ToString() + "\n";
                sTemp += "\n";
                evgSchedulerLog.WriteEntry(sTemp);
            }
        }

        private void InitService()
        {
            int RC = -1;
            decimal iIntervalInHours = 0;
            string sErr = "";

            try
            {
                // Checking and creating the source needs rights to the event log registry. If
                // either call throws, the catch below passes the exception on and the service
                // does not start.
                if (!System.Diagnostics.EventLog.SourceExists("WrenchEpcScheduler_Correspondence"))
                {
                    System.Diagnostics.EventLog.CreateEventSource("WrenchEpcScheduler_Correspondence", "WrenchCorrespondenceLog");
                }
                // Replaces the Source set in InitializeComponent and directs entries to the custom
                // log created above.
                evgSchedulerLog.Source = "WrenchEpcScheduler_Correspondence";
                evgSchedulerLog.Log = "WrenchCorrespondenceLog";

                // The timer is created before the interval is read, so it exists even when that
                // read fails.
                timer = new System.Timers.Timer();

                // Uses the decimal variant so that the interval can carry minutes as well as
                // hours.
                RC = Get_SchedulerInterval_new(ref iIntervalInHours, ref sErr);

                // On failure the interval becomes 0, which leads to the one-hour default below.
                if (RC == -1)
                    iIntervalInHours = 0;

                // A value of zero or less also takes the one-hour default.
                if (iIntervalInHours > 0)
                {
                    // The decimal is read as hours.minutes, not as a fraction of an hour. For 1.30
                    // this gives 1 hour and 30 minutes, that is 3,600,000 + 1,800,000 = 5,400,000
                    // ms. For 0.5 it gives 50 minutes, 3,000,000 ms. For 1.255, the fraction times
                    // 100 is 25.5, which is cut to 25 minutes.
                    int iHours = (int)iIntervalInHours;
                    int iMinutes = (int)((iIntervalInHours - iHours) * 100);
                    // Keep hours under 597, because 597 × 3,600,000 exceeds Int32.MaxValue and the
                    // product wraps to a wrong or negative value. A negative interval makes the
                    // setter throw, and the catch below passes that on.
                    timer.Interval = iHours * iOneHourValue + iMinutes * 60000;
                }
                else
                {
                    timer.Interval = iOneHourValue;
                }
                // The handler is attached only once, here, so a pause followed by a continue does
                // not add a second one.
                timer.Elapsed += new System.Timers.ElapsedEventHandler(ServiceTimer_Tick);
            }
            catch (Exception ex)
            {
                // A service without its timer or handler would never run a task.
                throw;
            }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Stopping the timer first
        /// keeps runs from overlapping and counts the next interval from the end of this run.
        /// </summary>
        private void ServiceTimer_Tick(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            timer.Enabled = false;

            CallProcessFunctions();


            // CallProcessFunctions catches exceptions from its own body, so this restart is still
            // reached after a failed run, unless the service was paused or stopped meanwhile.
            if (!bTimerStopped)
            {
                timer.Enabled = true;
                timer.Start();
            }
        }
        /// <summary>
        /// Reads SCHEDULER_INTERVAL from SYS_CONFIG as a whole number of hours. It returns 1 on
        /// success and -1 on any failure, with the message placed in rsErr.
        /// </summary>
        private int Get_SchedulerInterval(ref int iIntervalInHours, ref string rsErr)
        {
            int iReturn = -1;
            string[] saQuery = new string[1];
            DataSet oDs = new DataSet();
            SchedulerTools oTools = new SchedulerTools();

            try
            {
                // Set before the query, so every failure path leaves the output at 0.
                iIntervalInHours = 0;
                saQuery[0] = "*, SELECT SCHEDULER_INTERVAL  FROM SYS_CONFIG";

                iReturn = oTools.GetData(saQuery, ref oDs, ref rsErr);

                if ((iReturn == -1) || (oDs == null) || (oDs.Tables.Count == 0) || (oDs.Tables[0].Rows.Count == 0))
                {
                    // A failed query or an empty result is turned into -1 by the catch below, with
                    // this message in rsErr.
                    throw (new Exception("Reterival of Scheduler Interval"));
                }

                // DBNull.ToString() returns an empty string, so a null column leaves the output at
                // 0 while still returning 1.
                if (oDs.Tables[0].Rows[0]["SCHEDULER_INTERVAL"].ToString() != "")
                {
                    // Text that is not an integer makes Convert.ToInt32 throw FormatException,
                    // which the catch turns into -1.
                    iIntervalInHours = Convert.ToInt32(oDs.Tables[0].Rows[0]["SCHEDULER_INTERVAL"].ToString());
                }

                return (1);
            }
            catch (Exception err)
            {
                rsErr = err.Message;
                return (-1);
            }
        }

        /// <summary>
        /// Same steps as Get_SchedulerInterval, but it reads the first row of SCHEDULER_TYPE_MASTER
        /// whose category is named Notifications/Alerts, and parses the value as a decimal so that
        /// InitService can split off the minutes.
        /// </summary>
        private int Get_SchedulerInterval_new(ref decimal iIntervalInHours, ref string rsErr)
        {
            int iReturn = -1;
            string[] saQuery = new string[1];
            DataSet oDs = new DataSet();
            SchedulerTools oTools = new SchedulerTools();

            try
            {
                iIntervalInHours = 0;
                saQuery[0] = "*,  select SCHEDULER_INTERVAL from SCHEDULER_TYPE_MASTER where CATEGORY_NAME='Notifications/Alerts' ";

                iReturn = oTools.GetData(saQuery, ref oDs, ref rsErr);

                if ((iReturn == -1) || (oDs == null) || (oDs.Tables.Count == 0) || (oDs.Tables[0].Rows.Count == 0))
                {
                    throw (new Exception("Reterival of Scheduler Interval"));
                }

                if (oDs.Tables[0].Rows[0]["SCHEDULER_INTERVAL"].ToString() != "")
                {
                    // Convert.ToDecimal parses with the current culture's number format. Text it
                    // cannot parse throws, which leads to -1 and, in InitService, the one-hour
                    // default.
                    iIntervalInHours = Convert.ToDecimal(oDs.Tables[0].Rows[0]["SCHEDULER_INTERVAL"].ToString());
                }

                return (1);
            }
            catch (Exception err)
            {
                rsErr = err.Message;
                return (-1);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases only the designer container. The base class then disposes the service
            // itself.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.evgSchedulerLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.evgSchedulerLog)).BeginInit();
            // 
            // evgSchedulerLog
            // 
            this.evgSchedulerLog.Source = "WrenchEpcScheduler_Correspondence";
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "WrenchEpcSchedulerService";
            ((System.ComponentModel.ISupportInitialize)(this.evgSchedulerLog)).EndInit();

        }

        #endregion
    }
}
