/*
 * Decodes length bytes of UTF-8 text at a native address and writes them to the debug output.
 */
using System.Diagnostics;
using System.Text;

using BridgeInterface;

namespace WinRTBridge
{
    class DebugOutput : IDebugOutput
    {
        public unsafe void Log(long messageUtf8, int length)
        {
            Debug.WriteLine(Encoding.UTF8.GetString((byte*)messageUtf8, length));
        }
    }
}
