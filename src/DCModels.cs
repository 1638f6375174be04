using Normenex.OmniPage.CSDK.ArgTypes;
namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>
	/// Stores the classification match result from <COptimalID.Classify>: matched input class and its confidence value.
	/// </summary>
	public class DCMatch
	{
		/// <summary>
		///	contains a reference to a class matched during classification.
		///	The class reference can be used in operations that support it.
		/// </summary>
		public DCClass Class { get; internal set; }
		/// <summary>
		/// Confidence value (i.e. specified probability x 1000).
		/// </summary>
		public uint Confidence { get; internal set; }
	}

	/// <summary>
	/// Stores data related to meta-words. These are document chunks which
	/// can be matched against a regular expression pattern. They can influence
	/// the document classification.
	/// </summary>
	public class DCMetaWord
	{
		/// <summary>
		/// In Perl syntax denotes a pattern which is matched
		/// against document text. 
		/// Use single quotes with / (forward slash) character to denote the pattern, e.g. '"/$pattern"'.
		/// Use double quotes with \ (back slash) character to denote the pattern, e.g. "\"\\$pattern\"".
		/// </summary>
		public string Pattern { get; set; }
		/// <summary>
		/// Specifies the meta word weight.
		/// </summary>
		public string Value { get; set; }
	}
	
	/// <summary>
	/// Stores one stop-word. A stop-word is a document chunk which has no influence on document
	/// classification.
	/// </summary>
	public class DCStopWord
	{
		/// <summary>
		/// Contains a stop-word.
		/// </summary>
		public string Word { get; set; }
	}

	/// <summary>
	/// Stores an n-gram data.
	/// </summary>
	public class DCClassNGram
	{
		/// <summary>
		/// Words in n-gram.
		/// </summary>
		public string Words { get; set; }
		/// <summary>
		/// The n-gram value.
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// Weight of the n-gram.
		/// </summary>
		public DCNGramWeight Weight { get; set; }
		/// <summary>
		/// Leftmost coordinate of n-gram rectangle.
		/// </summary>
		public long Left { get; set; }
		/// <summary>
		/// Topmost coordinate of the n-gram rectangle.
		/// </summary>
		public long Top { get; set; }
		/// <summary>
		/// Rightmost coordinate of the n-gram rectangle.
		/// </summary>
		public long Right { get; set; }
		/// <summary>
		/// Bottom-most coordinate of the n-gram rectangle.
		/// </summary>
		public long Bottom { get; set; }
		/// <summary>
		/// Relative rectangle drift. Zero indicates the best possible n-gram position. 
		/// The higher the drift is, more probably the page doesn't belong to the class.
		/// </summary>
		public long DriftCX { get; set; }
		/// <summary>
		/// Relative rectangle drift. Zero indicates the best possible n-gram position. 
		/// The higher the drift is, more probably the page doesn't belong to the class.
		/// </summary>
		public long DriftCY { get; set; }
		/// <summary>
		/// Sets the group ID of n-gram patterns.
		/// </summary>
		public int GroupId { get; set; }
	}
}
