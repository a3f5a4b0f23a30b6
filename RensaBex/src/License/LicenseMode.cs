/*
 * Lists the three license modes, with None as the default zero value.
 */
namespace RensaBex.License;

public enum LicenseMode
{
    None,
    Demo,
    Licensed,
}
