namespace TelsaVo
{
    public static class Constants
    {
        public const int GRACE_PERIOD_DAYS = 10;
        /// <summary>
        /// Number of days that the client wait until try again to connect to the server after get a serverdown condition
        /// </summary>
        public const int SERVER_DOWN_RETRY_PERIOD_DAYS = 10;
        /// <summary>
        /// Number of days to wait until try again to check in case that the last try was a server down.
        /// </summary>
        public const int LASTCHECK_RETRY_DAYS = 10;
    }
}
