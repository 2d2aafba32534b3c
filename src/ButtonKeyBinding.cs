/*
 * Clicks the required Button when its bound key goes down.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonKeyBinding : MonoBehaviour
{
    public KeyCode key;

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(key))
        {
            // Selecting first makes the onClick handlers see this button as the current selection,
            // which MessageBox.OnButtonClick requires.
            button.Select();
            button.onClick.Invoke();
        }
    }
}
