using System;

/// <summary>
/// The dialog: title, message, OK and cancel; it closes before the chosen callback runs.
/// </summary>
public class AlterWindow : UIWindowBase
{
    public void Show(string msg, string title, Action ok, Action cancel)
    {
        SetText("txt_title", title ?? "");
        SetText("txt_msg", msg);
        SetActive("btn_cancel", cancel != null);
        RemoveAllListener();
        AddOnClickListener("btn_ok", e => Close(ok));
        AddOnClickListener("btn_cancel", e => Close(cancel));
    }

    void Close(Action callBack)
    {
        UIManager.CloseUIWindow(this);
        callBack?.Invoke();
    }
}
