/*
 * Reports which dialog button was pressed by calling FixDialog with OK or Cancel; with no callback
 * assigned, a click does nothing.
 */
using System;
using UnityEngine;

public class DialogPanel : MonoBehaviour
{
    public enum DialogResult
    {
        OK,
        Cancel,
    }

    public Action<DialogResult> FixDialog
    {
        get;
        set;
    }
    
    public void OnButtonOKClick()
    {
        if (FixDialog != null)
        {
            FixDialog(DialogPanel.DialogResult.OK);
        }
    }

    public void OnButtonCancelClick()
    {
        if (FixDialog != null)
        {
            FixDialog(DialogPanel.DialogResult.Cancel);
        }
    }
}
