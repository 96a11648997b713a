/*
 * Reply to a trial start: a message plus a status whose zero value means Error.
 */
namespace UPSClient_PCL
{
    public class StartTrialResponse
    {
        public string Message { get; set; }

        public StartTrialStatus Status { get; set; }
    }
    public enum StartTrialStatus
    {
        Error = 0,
        TrialAlreadyStarted = 1,
        TrialStarted = 2,
    }
}
