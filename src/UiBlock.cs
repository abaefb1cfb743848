/*
 * Shows one cell of a block grid. Setting Block to 0 hides the GameObject; any other value loads
 * the sprite "Sprites/block_<value>" from Resources into the required SpriteRenderer and shows it.
 * Start reapplies the inspector value.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class UiBlock : MonoBehaviour
{
    public int mBlock = 0;

    public int Block
    {
        get
        {
            return mBlock;
        }

        set
        {
            mBlock = value;
            if (0 == mBlock)
                gameObject.SetActive(false);
            else
            {
                SpriteRenderer render = GetComponent<SpriteRenderer>();
                render.sprite = Resources.Load<Sprite>(string.Format("Sprites/block_{0}", mBlock));
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Block = mBlock;
    }

}
