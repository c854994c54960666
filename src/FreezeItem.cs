/*
 * Counts down on an Image by swapping to the next of five sprites each second, then destroys its
 * GameObject. Escape destroys it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreezeItem : MonoBehaviour
{
    public Image img;

    int index;
    float timing;
    Sprite[] spriteArr;
    void Start()
    {
        index = 0;
        timing = 1.0f;
        spriteArr = new Sprite[5];
        spriteArr[0] = SpriteManager.Get("freeze_5");
        spriteArr[1] = SpriteManager.Get("freeze_4");
        spriteArr[2] = SpriteManager.Get("freeze_3");
        spriteArr[3] = SpriteManager.Get("freeze_2");
        spriteArr[4] = SpriteManager.Get("freeze_1");
    }

    void Update()
    {
        timing = timing - (Time.deltaTime);

        if (timing <= 0 && index >= spriteArr.Length)
        {
			Destroy(gameObject);
            return;
        }

        // Trace: ticks at 1–4 s show elements 1–4. The tick at 5 s only raises index to 5, and the
        // next tick, around 6 s, reaches the check above and destroys the object.
        if (timing <= 0)
        {
            timing = 1.0f;
            index += 1;
            if(index >= spriteArr. Length)
            {
                return;
            }
            img.sprite = spriteArr[index];
            img.SetNativeSize();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(gameObject);
        }
    }
}
