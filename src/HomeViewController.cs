/*
 * Holds the home scene's sprite references; its Init, which HomeManager calls after the preload,
 * and StartGame do nothing.
 */
using UnityEngine;

public class HomeViewController : BaseView
{
    public SpriteRenderer bg;
    public SpriteRenderer belle;
    public SpriteRenderer daniel;
    public SpriteRenderer bgFront;
    public SpriteRenderer light;

    public void Init()
    {

    }

    public void StartGame()
    {

    }
}
