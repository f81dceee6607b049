// Stands in for the IE interop assembly SHDocVw (Interop.SHDocVw.dll): its IWebBrowser2 interface,
// of which PrWebBrowser sets only Silent. Declared as a dispatch interface, so the one member is
// reached by its DISPID on the real browser object.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        /// <summary>Suppresses the browser's dialog boxes (script errors and the like).</summary>
        [DispId(551)]
        bool Silent { get; set; }
    }
}
