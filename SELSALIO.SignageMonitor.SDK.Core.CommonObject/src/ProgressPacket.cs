/*
 * Mutable carrier for one progress update: the individual and overall counts, status text, form
 * type and a command code. Every field starts at zero or null, and a Command of 0 matches none of
 * the ProgressConstants COMMAND values.
 */
namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
    public class ProgressPacket
    {
        private int individualCount;
        private int overallCount;
        private string m_statusInfo;
        private int m_formType;
        private int cmd;

        public int IndividualCount { get => individualCount; set => individualCount = value; }
        public int OverallCount { get => overallCount; set => overallCount = value; }
        public string StatusInfo { get => m_statusInfo; set => m_statusInfo = value; }
        public int FormType { get => m_formType; set => m_formType = value; }
        public int Command { get => cmd; set => cmd = value; }
    }
}
