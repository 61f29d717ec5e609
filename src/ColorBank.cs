/*
 * Named colours, each built fresh on every read; the three-argument constructors give alpha 1, and
 * since Color is a struct, callers may change a returned value freely.
 */
using UnityEngine;

public static class ColorBank
{

	public static Color LightBlue
	{
		get{ return new Color(0, .545f, 1); }
	}
	
	public static Color LightPurple
	{
		get{ return new Color(.900f, .270f, 1); }
	}
	
	public static Color DarkPurple
	{
		get{ return new Color(.4f, 0, .74f); }
	}
	
	public static Color Gold
	{
		get{ return new Color(1, .82f, 0); }
	}

	public static Color DarkGray
	{
		get{ return new Color(0.25f, 0.25f, 0.25f); }
	}

	public static Color DarkDarkGray
	{
		get{ return new Color(0.125f, 0.125f, 0.125f); }
	}

	public static Color DarkGreen
	{
		get{ return new Color(0, .500f, 0); }
	}
	
	public static Color Orange
	{
		get{ return new Color(1f, .588f, .187f); }
	}

	public static Color Brown
	{
		get{ return new Color(.33f, .44f, .76f); }
	}

	/// <summary>
	/// Same grey as DarkGray, with alpha set explicitly.
	/// </summary>
	public static Color UnusableAbilityColor
	{
		get{ return new Color(.25f,.25f,.25f,1); }
	}
	
	/// <summary>
	/// Same grey again at alpha 0.5, so it draws half transparent.
	/// </summary>
	public static Color EmptyAbilityColor
	{
		get{ return new Color(.25f,.25f,.25f,.5f); }
	}
}
