/*
 * Groups fixed integer settings in one static class so every caller shares the same values: two
 * port numbers, timing and size limits, and small codes for communication versions, packet object
 * kinds and upgrade versions. Public const values are copied into calling assemblies when those
 * are compiled, so changing one here takes effect only after those assemblies are rebuilt.
 */
#region Using Directives

#endregion
namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject {
    public static class Constants {
        public const int DEFAULT_PORT_NUM = 9761;



        public const int DEFAULT_TIME_OUT = 2;

        /// <summary>
        /// Sits two above DEFAULT_PORT_NUM; keeping the two distinct lets both ports be bound on
        /// one host at once.
        /// </summary>
        public const int SERVER_PORT_NUM = 9763;



        public const int KEEP_ALIVE_TIME = 60000;



        public const int KEEP_ALIVE_INTERVAL = 3000;



        public const int CONNECTION_TIMEOUT = 1000;



        public const int DISCONNECTION_TIMEOUT = 3000;



        public const int SHARED_DATA_ROCK_TIMEOUT = 1000;



        public const int NUM_CONNECTIONS = 1000;



        /// <summary>
        /// 204800 is 200 × 1024.
        /// </summary>
        public const int RECEIVE_BUFF_SIZE = 204800;



        /// <summary>
        /// Kept apart from the version codes 1 to 3, so it cannot be mistaken for any of them.
        /// </summary>
        public const int COMM_COMMON = 99;



        public const int COMM_VER_1 = 1;



        public const int COMM_VER_2 = 2;



        public const int COMM_VER_3 = 3;



        /// <summary>
        /// Packet object kinds run from 0 to 4 with no gaps, so a new kind needs a value not
        /// already taken.
        /// </summary>
        public const int PACKET_OBJECT_DEFAULT = 0;



        public const int PACKET_OBJECT_INSTANCE = 1;



        public const int PACKET_OBJECT_FILE_SEND = 2;



        public const int PACKET_OBJECT_FILE_RECV = 3;



        public const int PACKET_OBJECT_NET_PROTOCOL = 4;



        public const int UPGRADE_VERSION1 = 1;



        public const int UPGRADE_VERSION2 = 2;
    }
}
