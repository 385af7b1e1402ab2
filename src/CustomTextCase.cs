/// <summary>
/// Case that CustomTextMesh.SetText forces on its text; None (the field's default) keeps the text
/// as given.
/// </summary>
public enum CustomTextCase
{
	None = 0,
	Lower,
	Upper
}
