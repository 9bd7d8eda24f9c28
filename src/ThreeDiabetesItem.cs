/*
 * Gives a board item a random ThreeType and the sprite that matches it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 材料
/// </summary>
public class ThreeDiabetesItem : MonoBehaviour
{
    [HideInInspector]
    public Image icon;
    [HideInInspector]
    public ThreeType type;


    private void Awake()
    {
        icon = transform.GetComponent<Image>();
    }

    public void Init()
    {
        ThreeType[] types = System.Enum.GetValues(typeof(ThreeType)) as ThreeType[];

        // The range starts at 1, so the first enum value is never chosen, and iconRes is indexed
        // one lower, so iconRes[0] pairs with types[1].
        int _index = Random.Range(1, types.Length);
        type = types[_index];
        icon.sprite = UIBoard.iconRes[_index - 1];
    }

}
