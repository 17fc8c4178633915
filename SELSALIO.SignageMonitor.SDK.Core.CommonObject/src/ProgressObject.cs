/*
 * Holds the settings for a progress display as plain mutable properties: a title, an overall total
 * and its label, an individual label, status text, a form type and a height. Each property reads
 * and writes its backing field with no checks, so negative totals and null labels pass through
 * unchanged.
 */
namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
    public class ProgressObject
    {
        private string title = null;
        private int overallTotal = 0;
        private string overallLabel = null;
        private string individualLabel = null;
        private string statusInfo = null;
        /// <summary>
        /// Starts at 0, which equals ProgressConstants.FORM_TYPE_CUSTOM.
        /// </summary>
        private int formType = 0;
        private int formHeightSize = 0;

        public string ProgressTitle { get => title; set => title = value; }

        public int OverallTotal { get => overallTotal; set => overallTotal = value; }
        public string OverallLabel { get => overallLabel; set => overallLabel = value; }
        public string IndividualLabel { get => individualLabel; set => individualLabel = value; }
        public string StatusInfo { get => statusInfo; set => statusInfo = value; }
        public int FormType { get => formType; set => formType = value; }
        public int FormHeightSize { get => formHeightSize; set => formHeightSize = value; }
    }
}
