namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// How a makeup pattern covers the canvas it is painted on.
	/// </summary>
	public class TallenorMakeupPattern
	{
		public enum FillMode
		{
			/// <summary>The pattern is stretched over the whole canvas.</summary>
			CanvasArea,
			/// <summary>The pattern repeats at its own size.</summary>
			PatternSize,
		}
	}
}
