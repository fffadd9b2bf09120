namespace Peltafen.Compliance.LdiModule.Alerts
{
    public class SourceKindAlertConfigItem
    {
        public int KindId { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// The date of the last alert sent, formatted for display.
        /// </summary>
        public string LastAlertDate { get; set; }
        public int MilestoneAccumulator { get; set; }
        public int MilestoneLimit { get; set; }
        public int MilestonePeriod { get; set; }
        public decimal MilestonePercent { get; set; }
    }
}
