using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Textmeshes holding the level and size texts
/// The buttons used to exit the game, next level or goto menu
/// The windows that are opened when you quit the game or completed a level
/// </summary>

public class MazeGameGUI : Singleton<MazeGameGUI>
{
    //==================================
    public TextMesh LevelText;
    public TextMesh SizeText;

    public GameObject QuitDialog;
    public GameObject WonDialog;

    public List<ColliderButton> GotoMenu;
    public List<ColliderButton> NextLevel;
    public List<ColliderButton> Continue;
}
