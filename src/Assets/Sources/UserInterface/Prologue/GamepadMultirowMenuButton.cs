/*
 * Tags a grid item with its column and row, so that pointer selection moves its
 * GamepadMultiRowMenu's cursor there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamepadMultirowMenuButton : MonoBehaviour{

    public int indexX = 0;
    public int indexY = 0;
    public GamepadMultiRowMenu parentMenu;

    public void OnSelected()
    {
        
        parentMenu.SelectedByMouse(indexX, indexY);
    }
	
}
