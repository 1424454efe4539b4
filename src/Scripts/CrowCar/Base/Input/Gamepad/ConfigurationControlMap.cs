/// <summary>
/// Two control map choices: Primary and Secondary.
/// </summary>
public enum ConfigurationControlMap
{
    Primary,
    Secondary
}
