/*
 * Two plain data holders. ScriptCommand keeps the status, condition, return value, command text,
 * progress and size of one script step. Platform keeps model names in one list per family, plus a
 * list of firmware strings with XX placeholders. Platform's lists stay empty until InitPlatform
 * fills them.
 */
using System;

namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
    public class ScriptCommand
    {
        private string m_status = null;
        private string m_condition = null;
        private string m_retValue = null;
        private string m_command = null;

        /// <summary>
        /// Progress and size are plain ints that start at 0, and no range is enforced on either.
        /// </summary>
        private int m_progress = 0;

        private int m_size = 0;

        public string status { get => m_status; set => m_status = value; }
        public string condition { get => m_condition; set => m_condition = value; }
        public string returnValue { get => m_retValue; set => m_retValue = value; }
        public string command { get => m_command; set => m_command = value; }
        public int progress { get => m_progress; set => m_progress = value; }
        public int size { get => m_size; set => m_size = value; }
    }

    /// <summary>
    /// The lists are public fields, so callers can add or remove entries directly as well as
    /// through InitPlatform.
    /// </summary>
    public class Platform
    {
        public System.Collections.Generic.List<String> Gp2Models = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> Gp4Models = new System.Collections.Generic.List<String>();

        public System.Collections.Generic.List<String> L14Models = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> L15Models = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> M14Models = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> H13Models = new System.Collections.Generic.List<String>();

        public System.Collections.Generic.List<String> Lm15uModels = new System.Collections.Generic.List<String>();

        /// <summary>
        /// InitPlatform adds one string per model name, in the same order as the models. Each
        /// string is the model name followed by "_XXCOMXX_XX.XX.XX".
        /// </summary>
        public System.Collections.Generic.List<String> FW_Support_ver1 = new System.Collections.Generic.List<String>();

        /// <summary>
        /// Each call only appends. A second call doubles every entry, which changes Count but not
        /// the result of Contains.
        /// </summary>
        public void InitPlatform()
        {
            FW_Support_ver1.Add("GP2_XXCOMXX_XX.XX.XX");
            FW_Support_ver1.Add("SGP2_XXCOMXX_XX.XX.XX");
            FW_Support_ver1.Add("SGP2-SCS_XXCOMXX_XX.XX.XX");
            Gp2Models.Add("GP2");
            Gp2Models.Add("SGP2");
            Gp2Models.Add("SGP2-SCS");

            FW_Support_ver1.Add("GP4_XXCOMXX_XX.XX.XX");
            FW_Support_ver1.Add("SGP4_XXCOMXX_XX.XX.XX");
            Gp4Models.Add("GP4");
            Gp4Models.Add("SGP4");

            FW_Support_ver1.Add("L14_XXCOMXX_XX.XX.XX");
            L14Models.Add("L14");

            FW_Support_ver1.Add("L15_XXCOMXX_XX.XX.XX");
            // "C" is added to the L15 list, so it is grouped with L15 rather than given its own
            // list.
            FW_Support_ver1.Add("C_XXCOMXX_XX.XX.XX");
            L15Models.Add("L15");
            L15Models.Add("C");

            FW_Support_ver1.Add("M14_XXCOMXX_XX.XX.XX");
            M14Models.Add("M14");

            FW_Support_ver1.Add("H13_XXCOMXX_XX.XX.XX");
            H13Models.Add("H13");

            // LM15U gets its own list, separate from L15.
            FW_Support_ver1.Add("LM15U_XXCOMXX_XX.XX.XX");
            Lm15uModels.Add("LM15U");


        }

    }

}
