// Stand-in of the Windows Phone platform (not the real platform): ComBridge.
// On the phone it registered a native COM DLL; here the COM classes are managed classes
// that their callers create with `new`, so there is nothing to register.
using System;

namespace Microsoft.Phone.InteropServices
{
    public static class ComBridge
    {
        public static void RegisterComDll(string componentDll, Guid clsid)
        {
        }
    }
}
