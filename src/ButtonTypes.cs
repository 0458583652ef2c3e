/// <summary>
/// Three values; NotDefined comes first, so it is the default zero value.
/// </summary>
public enum ButtonTypes
{
    NotDefined,
    Previous,
    Next,
}
