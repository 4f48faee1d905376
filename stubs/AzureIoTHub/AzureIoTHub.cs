// Stand-in for the Azure IoT Hub SDK (Microsoft.Azure.Devices and Microsoft.Azure.Devices.Client)
// and for the hub itself, with only the members TaltaTo calls. The hub named by a connection
// string's HostName is the folder iothub/HOSTNAME in the working folder:
//   registry.json                      the devices and their keys (RegistryManager)
//   devices/ID/events.txt              one line per event a device sent (a JSON string)
//   devices/ID/methods/NAME.X.request  a direct method call placed there is handed to the handler
//                                      the device registered for NAME; its answer is written
//                                      beside it as NAME.X.response ({"status":..,"payload":".."})
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.Azure.Devices
{
    public class SymmetricKey
    {
        public string PrimaryKey { get; set; }
    }

    public class AuthenticationMechanism
    {
        public SymmetricKey SymmetricKey { get; set; } = new SymmetricKey();
    }

    public class Device
    {
        public Device(string id) { Id = id; }

        public string Id { get; private set; }

        public AuthenticationMechanism Authentication { get; set; } = new AuthenticationMechanism();
    }

    public class RegistryManager
    {
        readonly string strHubFolder;

        RegistryManager(string strHubFolder) { this.strHubFolder = strHubFolder; }

        public static RegistryManager CreateFromConnectionString(string connectionString)
        {
            return new RegistryManager(Hub.Folder(connectionString));
        }

        public Task<Device> GetDeviceAsync(string deviceId)
        {
            string strKey;
            Device device = null;
            if (Hub.ReadRegistry(strHubFolder).TryGetValue(deviceId, out strKey))
            {
                device = new Device(deviceId);
                device.Authentication.SymmetricKey.PrimaryKey = strKey;
            }
            return Task.FromResult(device);
        }

        /// <summary>
        /// This stub always replaces any primary key the caller set with 32 random bytes in Base64,
        /// and throws InvalidOperationException for a duplicate ID. The SDK keeps a supplied key
        /// and reports a duplicate with DeviceAlreadyExistsException.
        /// </summary>
        public Task<Device> AddDeviceAsync(Device device)
        {
            var registry = Hub.ReadRegistry(strHubFolder);
            if (registry.ContainsKey(device.Id))
                throw new InvalidOperationException(String.Format("Device {0} already exists", device.Id));
            byte[] key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            device.Authentication.SymmetricKey.PrimaryKey = Convert.ToBase64String(key);
            registry[device.Id] = device.Authentication.SymmetricKey.PrimaryKey;
            File.WriteAllText(Path.Combine(strHubFolder, "registry.json"), JsonConvert.SerializeObject(registry));
            return Task.FromResult(device);
        }

        public Task CloseAsync() { return Task.CompletedTask; }
    }

    static class Hub
    {
        public static Dictionary<string, string> ParseConnectionString(string connectionString)
        {
            return connectionString.Split(';').Where(p => p.Contains("=")).ToDictionary(p => p.Substring(0, p.IndexOf('=')).Trim(), p => p.Substring(p.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
        }

        public static string Folder(string connectionString)
        {
            string strHost;
            if (connectionString == null || !ParseConnectionString(connectionString).TryGetValue("HostName", out strHost) || strHost.Length == 0)
                throw new FormatException("The connection string has no HostName");
            string strFolder = Path.Combine(Directory.GetCurrentDirectory(), "iothub", strHost);
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        public static Dictionary<string, string> ReadRegistry(string strHubFolder)
        {
            string strFile = Path.Combine(strHubFolder, "registry.json");
            return File.Exists(strFile) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(strFile)) : new Dictionary<string, string>();
        }
    }
}

namespace Microsoft.Azure.Devices.Client
{
    public enum TransportType { Amqp = 0, Http1 = 1, Amqp_WebSocket_Only = 2, Amqp_Tcp_Only = 3, Mqtt = 4, Mqtt_WebSocket_Only = 5, Mqtt_Tcp_Only = 6 }

    public class Message
    {
        readonly byte[] body;

        public Message(byte[] byteArray) { body = byteArray; }

        public byte[] GetBytes() { return body; }
    }

    public class MethodRequest
    {
        public MethodRequest(string name, byte[] data) { Name = name; Data = data; }

        public string Name { get; private set; }

        public byte[] Data { get; private set; }
    }

    public class MethodResponse
    {
        public MethodResponse(byte[] result, int status) { Result = result; Status = status; }

        public byte[] Result { get; private set; }

        public int Status { get; private set; }
    }

    public delegate Task<MethodResponse> MethodCallback(MethodRequest methodRequest, object userContext);

    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message) : base(message) { }
    }

    public class DeviceClient
    {
        readonly string strHubFolder, strDeviceId, strKey;
        readonly Dictionary<string, KeyValuePair<MethodCallback, object>> methods = new Dictionary<string, KeyValuePair<MethodCallback, object>>();
        System.Threading.Timer methodTimer;
        bool bClosed;

        DeviceClient(string strHubFolder, string strDeviceId, string strKey)
        {
            this.strHubFolder = strHubFolder;
            this.strDeviceId = strDeviceId;
            this.strKey = strKey;
        }

        /// <summary>
        /// Nothing in this stub reads this value, while the SDK applies it as the timeout of each
        /// operation.
        /// </summary>
        public uint OperationTimeoutInMilliseconds { get; set; } = 240000;

        /// <summary>
        /// transportType is ignored here; the SDK chooses its protocol from it.
        /// </summary>
        public static DeviceClient CreateFromConnectionString(string connectionString, TransportType transportType)
        {
            var parts = Devices.Hub.ParseConnectionString(connectionString);
            string strDeviceId, strKey;
            if (!parts.TryGetValue("DeviceId", out strDeviceId) || !parts.TryGetValue("SharedAccessKey", out strKey))
                throw new FormatException("The connection string needs DeviceId and SharedAccessKey");
            return new DeviceClient(Devices.Hub.Folder(connectionString), strDeviceId, strKey);
        }

        string DeviceFolder
        {
            get { return Path.Combine(strHubFolder, "devices", strDeviceId); }
        }

        // The hub takes a device's calls only while its key is the one in the registry.
        void Authenticate()
        {
            if (bClosed)
                throw new ObjectDisposedException("DeviceClient");
            string strRegistered;
            if (!Devices.Hub.ReadRegistry(strHubFolder).TryGetValue(strDeviceId, out strRegistered) || strRegistered != strKey)
                throw new UnauthorizedException(String.Format("Device {0} is not authorized by the hub", strDeviceId));
        }

        public Task SendEventAsync(Message message)
        {
            Authenticate();
            Directory.CreateDirectory(DeviceFolder);
            lock (methods)
                File.AppendAllText(Path.Combine(DeviceFolder, "events.txt"), JsonConvert.SerializeObject(Encoding.UTF8.GetString(message.GetBytes())) + "\n");
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null handler is stored as is here, and dispatching to it would throw. The SDK treats a
        /// null handler as removing the one registered for that name.
        /// </summary>
        public Task SetMethodHandlerAsync(string methodName, MethodCallback methodHandler, object userContext)
        {
            Authenticate();
            Directory.CreateDirectory(Path.Combine(DeviceFolder, "methods"));
            lock (methods)
            {
                methods[methodName] = new KeyValuePair<MethodCallback, object>(methodHandler, userContext);
                if (methodTimer == null)
                    methodTimer = new System.Threading.Timer(state => DispatchMethods(), null, 200, 200);
            }
            return Task.CompletedTask;
        }

        void DispatchMethods()
        {
            foreach (string strRequest in Directory.GetFiles(Path.Combine(DeviceFolder, "methods"), "*.request"))
            {
                string strName = Path.GetFileName(strRequest).Split('.')[0];
                KeyValuePair<MethodCallback, object> handler;
                lock (methods)
                    if (bClosed || !methods.TryGetValue(strName, out handler))
                        continue;
                byte[] data = File.ReadAllBytes(strRequest);
                File.Delete(strRequest);
                MethodResponse response = handler.Key(new MethodRequest(strName, data), handler.Value).Result;
                string strResponse = JsonConvert.SerializeObject(new { status = response.Status, payload = Encoding.UTF8.GetString(response.Result ?? new byte[0]) });
                File.WriteAllText(Path.ChangeExtension(strRequest, ".response"), strResponse);
            }
        }

        public Task CloseAsync()
        {
            lock (methods)
            {
                bClosed = true;
                if (methodTimer != null)
                    methodTimer.Dispose();
            }
            return Task.CompletedTask;
        }
    }
}
