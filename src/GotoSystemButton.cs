/*
 * Stores one optional callback from Setup and runs it on press-up; after Cleanup, pressing does
 * nothing.
 */
using UnityEngine;

public class GotoSystemButton : PressableButton
{
    System.Action _pressAction;

    public void HandlePressUp()
    {
        if ( _pressAction != null )
        {
            _pressAction();
        }
    }

    public void Setup( System.Action pressAction )
    {
        _pressAction = pressAction;
    }

    public void Cleanup()
    {
        _pressAction = null;
    }
}
