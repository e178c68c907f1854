// Stand-in for NGUI's UISlicedSprite: a nine-sliced UISprite; nothing beyond UISprite is kept.
using UnityEngine;

public class UISlicedSprite : UISprite
{
}
