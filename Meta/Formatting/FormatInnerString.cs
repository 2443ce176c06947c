namespace Meta.Formatting
{
	/// <summary>
	/// Method handling formatted string inside other enclosing format. Suitable candidate is
	/// if-then-else bolock.
	/// </summary>
	public delegate string FormatInnerString(object obj, string att, string innerText);
}
