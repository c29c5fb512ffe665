// Stand-in for NGUI's NGUIText: the alignment enum and the stripping of colour markup.
using System.Text.RegularExpressions;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	static readonly Regex symbols = new Regex(@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bius]|/?sub|/?sup|c|/c|/?url(?:=[^\]]*)?)\]");

	/// <summary>The text without NGUI's markup ([FE5900], [-], [b] ...).</summary>
	public static string StripSymbols(string text)
	{
		return text == null ? "" : symbols.Replace(text, "");
	}
}
