/*
 * Button handlers, each opening a fixed store details page for another game with
 * Application.OpenURL.
 */
using UnityEngine;

public class LinkMoreGame : MonoBehaviour {
        /// <summary>
        /// The handlers differ only in the package id in the URL, so a new link is a copy of one
        /// with its own id.
        /// </summary>
        public void GoSM3() {//click link to game SM3
        Application.OpenURL("market://details?id=com.example.game.sm3");
    }
    public void GoTp1()
    {
        Application.OpenURL("market://details?id=com.example.game.tp1");
    }

    public void GoFD12()
    {
        Application.OpenURL("market://details?id=com.example.game.fd12");
    }

    public void GoFD3()
    {
        Application.OpenURL("market://details?id=com.example.game.fd3");
    }

    public void GoFD16()
    {
        Application.OpenURL("market://details?id=com.example.game.fd16");
    }

    public void GoFD8()
    {
        Application.OpenURL("market://details?id=com.example.game.fd8");
    }
}
