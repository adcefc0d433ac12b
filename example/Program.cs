/*
 * Runs the shipped story from console commands, one per line, mapping each to a swipe, short drag
 * or tap on the scene. After each command it runs frames until idle and prints the visible views,
 * story text, card face, position, pulse state, shown answer and both choices. Input ends on
 * "quit", at the end of input, or once the game raises Application.quitting.
 */
using System;
using Doozy.Engine.UI;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Starts the game from typed commands, one a line, and prints what the screen shows after each.
/// </summary>
public static class Program
{
    const string Usage = "commands: swipe right, swipe left, drag right, drag left, drag up, tap, quit";

    public static void Main()
    {
        GameScene scene = new GameScene(GameScene.ShippedStory);
        bool quit = false;
        // Game code calling Application.Quit sets this flag; it is checked after the frames that
        // follow each command.
        Application.quitting += () => quit = true;
        Console.WriteLine(Usage);
        Show(scene);
        string command;
        // ReadLine gives null at the end of input, which ends the loop like "quit".
        while (!quit && (command = Console.ReadLine()) != null)
        {
            // Only surrounding spaces are trimmed; the match is case-sensitive, so "Swipe right"
            // prints the usage.
            switch (command.Trim())
            {
                case "swipe right": scene.Swipe(1); break;
                case "swipe left": scene.Swipe(-1); break;
                case "drag right": Released(scene.ShortDrag(20, 0)); break;
                case "drag left": Released(scene.ShortDrag(-20, 0)); break;
                case "drag up": Released(scene.ShortDrag(0, 20)); break;
                case "tap": scene.Tap(); break;
                case "quit": return;
                // An unknown command runs no frames and prints no state.
                default: Console.WriteLine(Usage); continue;
            }
            scene.RunUntilIdle();
            if (quit)
                Console.WriteLine("The game has quit.");
            else
                Show(scene);
        }
    }

    /// <summary>
    /// One decimal at most: 12.34 prints as 12.3 and 40 as 40.
    /// </summary>
    static void Released(Vector3 at) => Console.WriteLine($"released at ({at.x:0.#}, {at.y:0.#})");

    static void Show(GameScene scene)
    {
        GameScene.CardParts card = scene.Current;
        Vector3 at = card.root.transform.localPosition;
        Console.WriteLine("views: " + string.Join(", ", UIView.Visible));
        // The story box wins when both boxes are active.
        if (scene.storyBox.activeInHierarchy)
            Console.WriteLine("story: " + scene.inker.storyText.text.Trim());
        else if (scene.storyBoxTutorial.activeInHierarchy)
            Console.WriteLine("story: " + scene.instructions.text);
        // Without the card view, only a blank line follows the views and story.
        if (!UIView.Visible.Contains("General/CardView"))
        {
            Console.WriteLine();
            return;
        }
        if (card.front.activeInHierarchy)
            Console.WriteLine($"card: front, {card.title.text} [{card.image.sprite?.name}]");
        else
            Console.WriteLine($"card: back, {card.description.text}");
        Console.WriteLine($"card at ({at.x:0.#}, {at.y:0.#}), pulsing: {(DOTween.IsTweening(card.root.transform) ? "yes" : "no")}");
        Console.WriteLine("answer: " + (card.rightAnswer.activeSelf ? card.right.text : card.leftAnswer.activeSelf ? card.left.text : "none"));
        Console.WriteLine($"choices: right \"{card.right.text}\", left \"{card.left.text}\"");
        Console.WriteLine();
    }
}
