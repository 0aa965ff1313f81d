/*
 * The loading spinner view: shown with unHide while something loads and hidden with hide; its
 * object also carries the animated sprite.
 */
public class LGVSpriteAnim : LGVObject
{
}
