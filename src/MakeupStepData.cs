using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// What one makeup step paints with: its layer, the brush, the masks and the pattern.
/// </summary>
public class MakeupStepData
{
	public MakeupStepType stepType;
	public int layerId;
	public Texture2D brushMask;
	public Texture2D eraseMask;
	public Texture2D canvasMask;
	public Texture2D patternMask;
	public TallenorMakeupPattern.FillMode patternFillMode;
}
