/*
 * Switches the intro between a stick logo and a start screen whose login button requests a
 * platform login. Awake wires the button and starts on the stick logo; ShowGameStart swaps in the
 * start screen.
 */
using UnityEngine;

public class UIIntro : MonoBehaviour
{
    GameObject goTexLogoStick;
    GameObject goTexLogoStart;
    GameObject goBtnLogin;

    void Awake()
    {
        goTexLogoStick = Util.FindGameObject(gameObject, "tex_logo_stick");
        goTexLogoStart = Util.FindGameObject(gameObject, "tex_logo_start");
        // The button sits under the start logo, so it is hidden while the stick logo shows.
        goBtnLogin = Util.FindGameObject(goTexLogoStart, "btn_login");
        UIEventListener.Get(goBtnLogin).onClick = OnLogin;

        ShowLogoStick();
    }

    public void ShowLogoStick()
    {
        goTexLogoStick.SetActive(true);
        goTexLogoStart.SetActive(false);
    }

    public void ShowGameStart()
    {
        goTexLogoStick.SetActive(false);
        goTexLogoStart.SetActive(true);
    }

    void OnLogin(GameObject go)
    {
        TMnSingleton<MnPlatformManager>.Instance.Request_EmaTryLogin();
    }
}
