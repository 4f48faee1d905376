// Stand-in for the Managed Wifi API (NativeWifi) and the Wi-Fi adapter behind it: only the members
// CaldeLin calls. There is one adapter. Like a real adapter its connection outlives the program: the
// SSID it is on is kept in the file wlan_adapter.cfg in the working folder (empty: disconnected).
// SetProfile keeps the profile; ConnectSynchronously connects to the kept profile's SSID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace NativeWifi
{
    public static class Wlan
    {
        public enum WlanInterfaceState { NotReady = 0, Connected = 1, AdHocNetworkFormed = 2, Disconnecting = 3, Disconnected = 4, Associating = 5, Discovering = 6, Authenticating = 7 }

        public enum WlanProfileFlags { AllUser = 0, GroupPolicy = 1, User = 2 }

        public enum WlanConnectionMode { Profile = 0, TemporaryProfile, DiscoverySecure, DiscoveryUnsecure, Auto, Invalid }

        public enum Dot11BssType { Infrastructure = 1, Independent = 2, Any = 3 }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAssociationAttributes
        {
            public Dot11Ssid dot11Ssid;
        }

        public struct WlanConnectionAttributes
        {
            public WlanAssociationAttributes wlanAssociationAttributes;
        }

        public enum WlanReasonCode { Success = 0 }
    }

    public class WlanClient
    {
        const string strAdapterFile = "wlan_adapter.cfg";

        public WlanInterface[] Interfaces { get; } = { new WlanInterface() };

        public class WlanInterface
        {
            readonly Dictionary<string, string> profiles = new Dictionary<string, string>();

            static string CurrentSSID
            {
                get { return File.Exists(strAdapterFile) ? File.ReadAllText(strAdapterFile).Trim() : ""; }
                set { File.WriteAllText(strAdapterFile, value); }
            }

            public Wlan.WlanInterfaceState InterfaceState
            {
                get { return CurrentSSID.Length > 0 ? Wlan.WlanInterfaceState.Connected : Wlan.WlanInterfaceState.Disconnected; }
            }

            public Wlan.WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    string strSSID = CurrentSSID;
                    if (strSSID.Length == 0)
                        throw new InvalidOperationException("The interface is not connected");
                    // as in the adapter's DOT11_SSID: a 32-byte buffer, of which SSIDLength bytes are the SSID
                    byte[] ssid = new byte[32];
                    int nLength = Encoding.ASCII.GetBytes(strSSID, 0, strSSID.Length, ssid, 0);
                    return new Wlan.WlanConnectionAttributes
                    {
                        wlanAssociationAttributes = new Wlan.WlanAssociationAttributes { dot11Ssid = new Wlan.Dot11Ssid { SSID = ssid, SSIDLength = (uint)nLength } }
                    };
                }
            }

            // Keeps the profile under its name; a WPA2 pass phrase must be 8 to 63 characters.
            public Wlan.WlanReasonCode SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                var doc = new XmlDocument();
                doc.LoadXml(profileXml);
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("w", "http://www.microsoft.com/networking/WLAN/profile/v1");
                string strName = doc.SelectSingleNode("/w:WLANProfile/w:name", ns).InnerText;
                XmlNode key = doc.SelectSingleNode("//w:sharedKey/w:keyMaterial", ns);
                if (key != null && (key.InnerText.Length < 8 || key.InnerText.Length > 63))
                    throw new Win32ProfileException("The network connection profile is corrupted (bad pass phrase)");
                if (profiles.ContainsKey(strName) && !overwrite)
                    throw new Win32ProfileException("The profile already exists");
                profiles[strName] = doc.SelectSingleNode("/w:WLANProfile/w:SSIDConfig/w:SSID/w:name", ns).InnerText;
                return Wlan.WlanReasonCode.Success;
            }

            // Connects to the SSID of the kept profile; false when no such profile was set.
            public bool ConnectSynchronously(Wlan.WlanConnectionMode connectionMode, Wlan.Dot11BssType bssType, string profile, int connectTimeout)
            {
                string strSSID;
                if (!profiles.TryGetValue(profile, out strSSID))
                    return false;
                CurrentSSID = strSSID;
                return true;
            }
        }
    }

    public class Win32ProfileException : Exception
    {
        public Win32ProfileException(string strMessage) : base(strMessage) { }
    }
}
