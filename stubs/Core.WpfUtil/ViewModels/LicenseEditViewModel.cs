// Stand-in for the maker's licence dialog (Core.WpfUtil, not served). It shows and stores the user
// id and licence text of a product; it validates nothing, and nothing it stores makes
// Util.License.IsValidLicense pass.
using Caliburn.Micro;

namespace Core.WpfUtil.ViewModels;

public class LicenseEditViewModel : Screen
{
    private readonly string productName;

    public LicenseEditViewModel(string productName)
    {
        this.productName = productName;
        DisplayName = productName;
        UserId = Util.Registry.ReadKeyValueFromRegistry(productName, "UserId");
        LicenseText = Util.Registry.ReadKeyValueFromRegistry(productName, "License");
    }

    public string UserId { get; set; }

    public string LicenseText { get; set; }

    public async Task Save()
    {
        Util.Registry.WriteKeyToRegistry(productName, "UserId", UserId ?? "");
        Util.Registry.WriteKeyToRegistry(productName, "License", LicenseText ?? "");
        await TryCloseAsync();
    }

    public Task Cancel() => TryCloseAsync();
}
