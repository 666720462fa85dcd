/// <summary>
/// Value type that holds one public integer field, insert, defaulting to zero.
/// </summary>
public struct KEYBOARD_INFO {
    public int insert;
}
