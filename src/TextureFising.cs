using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so Unity can store the sprite list on a component or asset.
/// </summary>
[System.Serializable]
public struct TextureFising
{
    //sprites.Count 就是这个贴图集的大小
    public List<Sprite> sprites;
}
