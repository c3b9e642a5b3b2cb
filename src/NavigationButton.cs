/*
 * Binds one system index; on press-up it passes that index to the Setup callback, and does nothing
 * once Cleanup clears it.
 */
using UnityEngine;

public class NavigationButton : PressableButton
{
    int _systemIndex;
    System.Action<int> _pressAction;

    public void HandlePressUp()
    {
        if ( _pressAction != null )
        {
            _pressAction( _systemIndex );
        }
    }

    public void Setup( int systemIndex, System.Action<int> pressAction )
    {
        _systemIndex = systemIndex;
        _pressAction = pressAction;
    }

    public void Cleanup()
    {
        _pressAction = null;
    }
}
