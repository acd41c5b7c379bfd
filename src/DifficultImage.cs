/*
 * Sets the attached Image to opaque white when active and to white at 0.2 alpha when inactive,
 * replacing any previous tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultImage : MonoBehaviour
{
    public void Init(bool active)
    {
        var image = GetComponent<Image>();

        if (active)
        {
            image.color = new Color(1, 1, 1, 1);
        }
        else
        {
            image.color = new Color(1, 1, 1, 0.2f);
        }
    }
}
