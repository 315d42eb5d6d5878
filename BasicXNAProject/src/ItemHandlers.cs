/// <summary>
/// Event delegate signatures for item selection and activation.
/// </summary>
public delegate void ItemSelectedHandler(object sender, ItemSelectedEventArgs e);

public delegate void ItemActivatedHandler(object sender, KeyPressedEventArgs e);

public sealed class ItemSelectedEventArgs : System.EventArgs
{
}
