/*
 * Settings access contract: a Settings object plus typed get, set and presence checks by string
 * key.
 */
namespace Fenvaza.Velox.Services.SettingsService
{
    public interface ISettingsService
    {
        Settings Settings { get; }

        bool HasValue(string key);

        T GetValue<T>(string key);

        void SetValue<T>(string key, T value);
    }
}
