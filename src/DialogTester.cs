/*
 * Pressing and releasing Space opens a test dialog. Its click callback opens a second, nested
 * dialog. Each show, click and close callback logs its own label, so the order of dialog callbacks
 * can be followed in the console.
 */
using UnityEngine;

public class DialogTester : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            // The title and text strings are passed as-is, with null as the third argument. The
            // lambdas log on show, click and close in that order.
            SimpleUI.Dialog.Show(
                "TestTitle_1",
                "TestText_1",
                null,
                () =>
                {
                    Debug.Log("Show_1");
                },
                () =>
                {
                    Debug.Log("Click_1");

                    SimpleUI.Dialog.Show(
                        "TestTitle_2",
                        "TestText_2",
                        null,
                        () =>
                        {
                            Debug.Log("Show_2");
                        },
                        () =>
                        {
                            Debug.Log("Click_2");
                        },
                        () =>
                        {
                            Debug.Log("Close_2");
                        }
                    );
                },
                () =>
                {
                    Debug.Log("Close_1");
                }
            );
        }
    }
}
