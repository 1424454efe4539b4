/// <summary>
/// An OptionsMenu that also carries a DataObject reference.
/// </summary>
public class AudioMenu : OptionsMenu
{
    public DataObject dataObject;
}
