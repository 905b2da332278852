/*
 * Downloads an image from a url and shows it on the UITexture on the same object. Refresh stores a
 * url and marks the component Ready. The next Update then starts the Load coroutine, which sets
 * Loading at once so only one load begins, and sets Done when it finishes. An empty url goes
 * straight to Done, so nothing is fetched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UITexture))]
public class MnDownloadTexture : MonoBehaviour
{
    public string url = string.Empty;
    public bool pixelPerfect = true;

    enum LoadState
    {
        Ready,
        Loading,
        Done,
    }
    Texture2D mTex;
    Coroutine coroutine;
    WWW www;
    LoadState loadState;

    void Awake()
    {
        if (string.IsNullOrEmpty(url)) loadState = LoadState.Done;
    }

    public void Refresh(string url)
    {
        this.url = url;

        // A load already in flight is stopped and its download released, so a slow old response
        // cannot overwrite the new url.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            www.Dispose();
            coroutine = null;
        }

        if (string.IsNullOrEmpty(url)) loadState = LoadState.Done;
        else loadState = LoadState.Ready;
    }

    void Update()
    {
        if (loadState == LoadState.Ready)
        {
            coroutine = StartCoroutine(Load());
        }
    }

    IEnumerator Load()
    {
        loadState = LoadState.Loading;

        if (mTex != null) Destroy(mTex);

        www = new WWW(url);
        yield return www;
        

        mTex = www.texture;
        if (mTex != null)
        {
            UITexture ut = GetComponent<UITexture>();
            ut.mainTexture = mTex;

            if (pixelPerfect)
            {
                ut.MakePixelPerfect();
            }
        }
        www.Dispose();

        loadState = LoadState.Done;
        coroutine = null;
    }

    void OnDestroy()
    {
        // Frees the last downloaded texture, which only this component holds.
        if (mTex != null) Destroy(mTex);
    }

    public void Clear()
    {
        UITexture ut = GetComponent<UITexture>();
        if (ut != null) ut.mainTexture = null;
    }
}
