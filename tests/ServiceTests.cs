/*
 * Tests the Correspondence scheduler service and SchedulerTools.GetData against the database named
 * by SchedulerDB. Before each test, the constructor empties SCHEDULER_PROPERTY and
 * SCHEDULER_CONFIG and resets the Notifications/Alerts interval, so a test sees only the rows it
 * inserts itself. The service's private timer, handlers and event log are reached by reflection
 * through TimerOf, Call and GetField. RunOnce captures Console output for one run, so a test can
 * read which column names CTools wrote.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using MySqlConnector;
using WEntSchedulerBL;
using WrenchEpcScheduler;
using Xunit;

// The tests share one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WrenchEpcScheduler.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Selects the non-public instance members that the tests read, such as the timer field and
        /// the OnStart handler.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public ServiceTests()
        {
            // Mono's event log writes files under this folder; each test starts with an empty one.
            string sFolder = Path.Combine(Path.GetTempPath(), "wrench-eventlog-" + Guid.NewGuid().ToString("N"));
            // This is set before any service is created in the test, so that service's event log
            // uses the fresh folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + sFolder);
            Exec("DELETE FROM SCHEDULER_PROPERTY");
            Exec("DELETE FROM SCHEDULER_CONFIG");
            // This undoes any interval an earlier test wrote to the shared row.
            SetInterval("1");
        }

        static void Exec(string sSql, params MySqlParameter[] aParams)
        {
            using (var oConn = new MySqlConnection(ConfigurationManager.ConnectionStrings["SchedulerDB"].ConnectionString))
            using (var oCmd = new MySqlCommand(sSql, oConn))
            {
                oConn.Open();
                oCmd.Parameters.AddRange(aParams);
                oCmd.ExecuteNonQuery();
            }
        }

        static void SetInterval(string sValue)
        {
            // The Start tests expect the service's timer to follow this row's value.
            Exec("UPDATE SCHEDULER_TYPE_MASTER SET SCHEDULER_INTERVAL = @v WHERE CATEGORY_NAME = 'Notifications/Alerts'",
                new MySqlParameter("@v", sValue));
        }

        static void AddProperty(string sCategory, string sFieldName)
        {
            // INSERT ... SELECT looks up CATEGORY_ID by category name, so an unknown category
            // inserts no row; PROPERTY_NAME and FIELD_NAME both get sFieldName.
            Exec("INSERT INTO SCHEDULER_PROPERTY (CATEGORY_ID, PROPERTY_NAME, FIELD_NAME) " +
                 "SELECT CATEGORY_ID, @f, @f FROM SCHEDULER_TYPE_MASTER WHERE CATEGORY_NAME = @c",
                new MySqlParameter("@c", sCategory), new MySqlParameter("@f", sFieldName));
        }

        static Timer TimerOf(WrenchENTSchedulerService_Correspondence oService)
        {
            // If the field is renamed, GetField returns null and GetValue throws
            // NullReferenceException.
            return (Timer)typeof(WrenchENTSchedulerService_Correspondence).GetField("timer", Private).GetValue(oService);
        }

        static void Call(WrenchENTSchedulerService_Correspondence oService, string sMethod, params object[] aArgs)
        {
            // Exceptions raised inside the invoked method reach the test wrapped in
            // TargetInvocationException.
            typeof(WrenchENTSchedulerService_Correspondence).GetMethod(sMethod, Private).Invoke(oService, aArgs);
        }

        /// <summary>Runs one scheduled run and returns what CTools printed.</summary>
        static string[] RunOnce(WrenchENTSchedulerService_Correspondence oService)
        {
            // The original writer is kept so the finally block can restore it even when the run
            // throws.
            TextWriter oOut = Console.Out;
            var oCapture = new StringWriter();
            Console.SetOut(oCapture);
            try
            {
                // The run is called directly rather than waiting for the timer to fire.
                oService.CallProcessFunctions();
            }
            finally
            {
                Console.SetOut(oOut);
            }
            // Splitting on both characters with RemoveEmptyEntries gives one entry per written
            // line, whether lines end in \n or \r\n.
            return oCapture.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// "1.30" is 1 hour 30 minutes, or 90 × 60000 = 5400000 ms; empty and non-numeric values
        /// give 3600000, one hour.
        /// </summary>
        [Theory]
        [InlineData("1.30", 5400000)]
        [InlineData("", 3600000)]
        [InlineData("abc", 3600000)]
        public void Start_TakesNameFromAppConfigAndIntervalAsHoursDotMinutes(string sInterval, double dExpected)
        {
            SetInterval(sInterval);

            var oService = new WrenchENTSchedulerService_Correspondence();

            Assert.Equal("WrenchEpcScheduler_Correspondence", oService.ServiceName);
            Assert.Equal(dExpected, TimerOf(oService).Interval);
        }

        [Fact]
        public void Start_IntervalTheTimerCannotTake_FailsTheStart()
        {
            // 720 hours overflows the milliseconds; the service must not start without a handler.
            SetInterval("720");

            // 720 × 3600000 = 2592000000 ms, which is above Int32.MaxValue (2147483647);
            // Timer.Interval rejects that with an ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => new WrenchENTSchedulerService_Correspondence());
        }

        [Fact]
        public void ScheduledRun_HandsOnOnlyTheFlagsListedForCorrespondence()
        {
            AddProperty("Correspondence", "FETCH_CORR_AUTO");
            AddProperty("Correspondence", "SEND_CORR_NOTIFICATIONS_AUTO");
            AddProperty("Notifications/Alerts", "CLR_TEMP_AUTO");
            // PUBLISH_PDF_AUTO has no property row and CLR_TEMP_AUTO belongs to
            // Notifications/Alerts, so neither should be handed on.
            Exec("INSERT INTO SCHEDULER_CONFIG (FETCH_CORR_AUTO, SEND_CORR_NOTIFICATIONS_AUTO, PUBLISH_PDF_AUTO, CLR_TEMP_AUTO) VALUES (1, 1, 1, 1)");

            string[] aHandedOn = RunOnce(new WrenchENTSchedulerService_Correspondence());

            // Assert.Equal compares the arrays element by element, so the order is checked too.
            Assert.Equal(new[] { "FETCH_CORR_AUTO", "SEND_CORR_NOTIFICATIONS_AUTO" }, aHandedOn);
        }

        [Fact]
        public void ScheduledRun_WithNoCorrespondenceProperty_LogsFailureAndHandsNothingOn()
        {
            // Only a Notifications/Alerts property exists, so the Correspondence property lookup
            // finds nothing.
            AddProperty("Notifications/Alerts", "FETCH_CORR_AUTO");
            Exec("INSERT INTO SCHEDULER_CONFIG (FETCH_CORR_AUTO) VALUES (1)");
            var oService = new WrenchENTSchedulerService_Correspondence();

            string[] aHandedOn = RunOnce(oService);

            Assert.Empty(aHandedOn);
            // The private evgSchedulerLog field gives the event log that the run wrote its failure
            // message to.
            var oLog = (EventLog)typeof(WrenchENTSchedulerService_Correspondence).GetField("evgSchedulerLog", Private).GetValue(oService);
            Assert.Contains(oLog.Entries.Cast<EventLogEntry>(),
                e => e.Message.Contains("Fetching Data from SCHEDULER_PROPERTY table is failed."));
        }

        [Fact]
        public void PauseContinueStop_StopAndRestartTheTimer()
        {
            var oService = new WrenchENTSchedulerService_Correspondence();
            Timer oTimer = TimerOf(oService);

            // OnStart takes a string[], so the empty array is wrapped in an object[] to arrive as
            // one argument.
            Call(oService, "OnStart", new object[] { new string[0] });
            Assert.True(oTimer.Enabled);
            Call(oService, "OnPause");
            Assert.False(oTimer.Enabled);
            // A run that was under way at the pause ends without restarting the timer.
            Call(oService, "ServiceTimer_Tick", null, null);
            Assert.False(oTimer.Enabled);
            Call(oService, "OnContinue");
            Assert.True(oTimer.Enabled);
            Call(oService, "OnStop");
            Assert.False(oTimer.Enabled);
            // A tick after a stop must also leave the timer off.
            Call(oService, "ServiceTimer_Tick", null, null);
            Assert.False(oTimer.Enabled);
        }

        [Fact]
        public void GetData_SqlTheDatabaseRefuses_ReturnsMinusOneWithItsMessage()
        {
            DataSet oDs = new DataSet();
            string sErr = "";

            // GetData drops the "*" prefix and the comma, so only the SELECT runs.
            int iResult = new SchedulerTools().GetData(new[] { "*,SELECT * FROM NO_SUCH_TABLE" }, ref oDs, ref sErr);

            Assert.Equal(-1, iResult);
            // The database's own message names the missing table, which shows that sErr carries it
            // through.
            Assert.Contains("NO_SUCH_TABLE", sErr);
        }
    }
}
