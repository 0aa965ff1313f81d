/*
 * Subclass of NGUI's UI2DSpriteAnimation that adds no behaviour of its own.
 */
using UnityEngine;

public class LGUISpriteAnim :  UI2DSpriteAnimation
{
	
	public LGUISpriteAnim ()
	{
	}
}
