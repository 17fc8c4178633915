/*
 * Compile-time constants for progress handling: integer codes for form types and packet commands,
 * markers for a count or text that is not available, and a default total.
 */
using System;

namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
    /// <summary>
    /// Progress Form 관련 상수
    /// (internal use : SDKProgressForm, ProgressPacket)
    /// </summary>
    public static class ProgressConstants
    {
        public const int FORM_TYPE_CUSTOM = 0;
        public const int FORM_TYPE_1 = 1;
        public const int FORM_TYPE_2 = 2;

        public const int MESSAGE_COUNT_NA = -1;
        /// <summary>
        /// Because this marker is null, it matches any string field that was never set rather than
        /// a real message.
        /// </summary>
        public const string MESSAGE_STR_NA = null;

        #region for PacketObjectOption

        public const int COMMAND_UPDATE = 1;
        public const int COMMAND_FINISH = 2;
        public const int COMMAND_EXIT = 3;

        #endregion

        public const int DEFAULT_TOTAL_COUNT = 1;
    }
}
