/*
 * Two backend replies, each carrying a single boolean flag.
 */
namespace Beldetro.Models;

// Απαντήσεις του backend

public class RegisterResponse
{
    public bool success { get; set; }
}

public class CheckDeviceResponse
{
    public bool exists { get; set; }
}
