/// <summary>
/// Throw comment kinds; a value's name is shown when no text is given.
/// </summary>
public enum ThrowComment
{
	Perfect
}
