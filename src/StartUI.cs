/*
 * Keeps the latest awoken instance in Instance and writes the localized CreditsKey label with
 * GameVars.Credits, as "label : 120C", into CreditsText on Start and on each UpdateCreditsText
 * call.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class StartUI : MonoBehaviour
{
    public static StartUI Instance;

    public Text CreditsText;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UpdateCreditsText();
    }

    public void UpdateCreditsText()
    {
        CreditsText.text = string.Format("{0} : {1}C", ScriptLocalization.Get("CreditsKey"), GameVars.Credits);
    }
}
