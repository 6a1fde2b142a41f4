/*
 * Forwards the connect and receive timer ticks to Serial_Connect and Serial_Process.
 */
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;


namespace VELRATO
{
    class Timer
    {

        public static void ConnectTimer_Tick()
        {
            Serial.Serial_Connect();

        }

        public static void RxTimer_Tick()
        {
            Serial.Serial_Process();

        }
    }
}
