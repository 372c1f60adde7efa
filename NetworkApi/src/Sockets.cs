/*
 * Bridges managed callers to a native COM object that exposes socket and HTTP calls. A static
 * constructor registers the DLL once, before any instance exists. Each instance creates the COM
 * class, casts it to the interface and forwards every method to it. Methods that take byte arrays
 * pin the array so the collector cannot move it during the native call, pass its address (shifted
 * by any offset), then release the pin.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Phone.InteropServices;

namespace NetworkApi
{
    public class SocketsApi
    {
        INetSockets m_netSocketInterface;

        static SocketsApi()
        {
            const string filename = "Network.dll"; // DLL property must be set to: copy always
            var iid = new Guid("0111b877-9ee5-45ba-800e-cf324b5552c7");
            ComBridge.RegisterComDll(filename, iid);
        }

        public SocketsApi()
        {
            object obj = new NetworkClass();
            m_netSocketInterface = obj as INetSockets;
        }

        public int Initialize()
        {
            return m_netSocketInterface.Initialize();
        }

        public int Cleanup()
        {
            return m_netSocketInterface.Cleanup();
        }

        public int SendBytes(IntPtr socket, byte[] buffer, int offset, int byteCount, int flags)
        {
            GCHandle pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr pointer = pinnedArray.AddrOfPinnedObject();
            // Adding the offset moves the pointer to buffer[offset]; with offset 4, the native
            // side starts at the fifth byte. Bounds are checked by the Socket callers, not here.
            IntPtr pPlusOffest = new IntPtr(pointer.ToInt64() + offset);
            int res = m_netSocketInterface.SendBytes(socket, pPlusOffest, byteCount, flags);
            pinnedArray.Free();
            return res;
        }

        public int SendEof(IntPtr socket)
        {
            // Only one byte of this pinned short reaches the native call, because the length
            // passed is 1.
            short[] eof = { -1 };
            GCHandle pinnedArray = GCHandle.Alloc(eof, GCHandleType.Pinned);
            IntPtr pointer = pinnedArray.AddrOfPinnedObject();
            int res = m_netSocketInterface.SendBytes(socket, pointer, 1, 0);
            pinnedArray.Free();
            return res;
        }

        public int ReadBytes(IntPtr socket, byte[] buffer, int offset, int byteCount)
        {
            GCHandle pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr pointer = pinnedArray.AddrOfPinnedObject();
            // As in SendBytes, received bytes are written starting at buffer[offset].
            IntPtr pPlusOffest = new IntPtr(pointer.ToInt64() + offset);
            int res = m_netSocketInterface.ReadBytes(socket, pPlusOffest, byteCount);
            pinnedArray.Free();
            return res; 
        }

        public int Connect(string name, int port, out IntPtr socket)
        {
            return m_netSocketInterface.Connect(name, port, out socket);
        }

        public int Close(IntPtr socket)
        {
            return m_netSocketInterface.Close(socket);
        }

        public int SetRecieveTimeout(IntPtr socket, int timeout)
        {
            return m_netSocketInterface.SetRecieveTimeout(socket, timeout);
        }

        public int SetSendTimeout(IntPtr socket, int timeout)
        {
            return m_netSocketInterface.SetSendTimeout(socket, timeout);
        }

        public int HttpPost(string remoteServer, int remotePort, string path, byte[] buffer)
        {
            GCHandle pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr buf = pinnedArray.AddrOfPinnedObject();
            // The whole array is posted, because its full Length is passed along with its start
            // address.
            int res = m_netSocketInterface.HttpPost(remoteServer, remotePort, path, buf, buffer.Length);
            pinnedArray.Free();
            return res;
        }
    }

    /// <summary>
    /// PreserveSig makes each method return the native integer result as is instead of turning
    /// failure codes into exceptions, so callers check the values themselves, as
    /// SocketClient.Connect does.
    /// </summary>
    [ComImport, Guid("25CC9D0F-CA11-4DED-8019-BC7C20CEE5D3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface INetSockets
    {
        [PreserveSig]
        int Initialize();
        [PreserveSig]
        int Cleanup();
        [PreserveSig]
        int SendBytes(IntPtr socket, IntPtr buffer, int length, int flags);
        [PreserveSig]
        int ReadBytes(IntPtr socket, IntPtr buffer, int length);
        /// <summary>
        /// The native side writes the new handle into socket; SocketClient treats a zero return as
        /// success.
        /// </summary>
        [PreserveSig]
        int Connect(string name, int port, out IntPtr socket);
        [PreserveSig]
        int Close(IntPtr socket);
        [PreserveSig]
        int SetRecieveTimeout(IntPtr socket, int timeout);
        [PreserveSig]
        int SetSendTimeout(IntPtr socket, int timeout);
        [PreserveSig]
        int HttpPost(string remoteServer, int remotePort, string path, IntPtr buffer, int len);
    }
}
