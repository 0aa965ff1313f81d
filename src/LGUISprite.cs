/*
 * Subclass of NGUI's UI2DSprite that adds no behaviour of its own.
 */
using UnityEngine;

public class LGUISprite : UI2DSprite
{
	
	public LGUISprite ()
	{
	}
}
