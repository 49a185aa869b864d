// Stand-in for the maker's Util.License helper, which no registry serves. The maker's licence
// validation can't be had, so this stand-in accepts no licence at all.
namespace Util;

public static class License
{
    /// <summary>
    /// Reads the figures stored for the product; 0 where none is stored.
    /// </summary>
    public static void ReadLicenseFromRegistry(string product, out long numberOfUnits, out long dateWhenGenerated)
    {
        _ = long.TryParse(Registry.ReadKeyValueFromRegistry(product, "NumberOfUnits"), out numberOfUnits);
        _ = long.TryParse(Registry.ReadKeyValueFromRegistry(product, "DateWhenGenerated"), out dateWhenGenerated);
    }

    /// <summary>
    /// Always false: no licence is valid under this stand-in.
    /// </summary>
    public static bool IsValidLicense(string product, long numberOfUnits, long dateWhenGenerated) => false;
}
