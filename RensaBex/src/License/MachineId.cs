using System.Security.Cryptography;
using System.Text;

namespace RensaBex.License;

/// <summary>
/// A stable id of this machine: a hash of the system's machine id (Linux /etc/machine-id) or, where
/// there is none, of the machine name.
/// </summary>
public static class MachineId
{
    public static string Get()
    {
        var raw = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
        if (raw.Length == 0) raw = Environment.MachineName;
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("RensaBex|" + raw)))[..32];
    }
}

/// <summary>What the demo registration sends to the licence server.</summary>
public class DemoRegInfo
{
    public string FirstName { get; set; } = "";
    public string LastName  { get; set; } = "";
    public string Email     { get; set; } = "";
    public string Phone     { get; set; } = "";
    public string Club      { get; set; } = "";
}
