using System;

/// <summary>
/// An ad the loading screen can show; it reports through OnCloseCallBack or OnFailCallBack.
/// </summary>
public interface IShowAd
{
    event Action OnFailCallBack;
    event Action OnCloseCallBack;

    void Show();

    void Preload();

    void ClearFailCallBack();

    void ClearCloseCallBack();

    void InvokeClose();
}
