/*
 * Drives a card-swiping story game end to end through GameScene, which is built from story text in
 * ink form, and checks the story text, card faces, visible views, tag-driven events and tweens
 * after simulated swipes, taps and drags. Most tests start from Started, which swipes right off
 * the tutorial card and lets the scene settle. Swiped and Tapped each pair one input with
 * RunUntilIdle, so every assertion sees the settled state. The tests also read static state shared
 * across scenes, such as UIView.Visible, Engine.Busy and DOTween.
 */
using System;
using System.Collections.Generic;
using Doozy.Engine.UI;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The engine stand-in is one scene per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // Three knots: two lines and a Null slot on the second, the same character on the third, a new location on it.
    const string TagStory = @"-> one
=== one ===
One #Hermit #Mountain #1 #1 #Null #event:/L1&event:/R1
* [Right] -> two
* [Left] -> two
=== two ===
Two
and more. #Null #Mountain #Null #Null #Null #Null
* [Right] -> three
* [Left] -> three
=== three ===
Three #Hermit #Village #Null #Null #Null #event:/L2&event:/R2
* [Right] -> one
* [Left] -> one";

    /// <summary>
    /// Uses ShippedStory when no story is given, then swipes right once to leave the tutorial card
    /// and settles, so the scene opens on the first story card.
    /// </summary>
    static GameScene Started(string story = null)
    {
        GameScene scene = new GameScene(story ?? GameScene.ShippedStory);
        scene.Swipe(1);
        scene.RunUntilIdle();
        return scene;
    }

    // Runs until the game settles; true if the card in play showed its back on the way.
    static bool Swiped(GameScene scene, int direction)
    {
        scene.Swipe(direction);
        bool backShown = false;
        // The callback runs while the scene settles, and |= latches true once the back has been
        // active on any step, so a back that shows briefly and hides again still counts.
        scene.RunUntilIdle(() => backShown |= scene.Current.back.activeInHierarchy);
        return backShown;
    }

    static void Tapped(GameScene scene)
    {
        scene.Tap();
        scene.RunUntilIdle();
    }

    /// <summary>
    /// Requires the front alone to be active, with the title text and the sprite name both equal to
    /// the character name.
    /// </summary>
    static void AssertFront(GameScene scene, string character)
    {
        Assert.True(scene.cardParts.front.activeInHierarchy);
        Assert.False(scene.cardParts.back.activeInHierarchy);
        Assert.Equal(character, scene.cardParts.title.text);
        Assert.Equal(character, scene.cardParts.image.sprite.name);
    }

    [Fact]
    public void RightSwipeOnTutorialStartsTheStory()
    {
        GameScene scene = Started();

        Assert.StartsWith("An old hermit bars the mountain path.", scene.inker.storyText.text);
        Assert.Equal("Listen to him", scene.inker.rightSwipe.text);
        Assert.Equal("Push past him", scene.inker.leftSwipe.text);
        Assert.True(scene.storyBox.activeInHierarchy);
        Assert.False(scene.tutorial.gameObject.activeInHierarchy);
        Assert.True(scene.card.gameObject.activeInHierarchy);
        AssertFront(scene, "Hermit");
        // Visible must hold exactly these two views, in this order.
        Assert.Equal(new[] { "General/CardView", "backgroundView/Mountain" }, UIView.Visible);
    }

    [Fact]
    public void LeftSwipeOnTutorialQuits()
    {
        GameScene scene = new GameScene(GameScene.ShippedStory);
        bool quit = false;
        Action onQuit = () => quit = true;
        // Application.quitting is a static event, so the handler is removed in finally, even if
        // the swipe throws, and does not outlive this test.
        Application.quitting += onQuit;
        try
        {
            scene.Swipe(-1);
            scene.RunUntilIdle();
        }
        finally
        {
            Application.quitting -= onQuit;
        }

        Assert.True(quit);
        Assert.False(scene.card.gameObject.activeInHierarchy);
        // The story never began, so its text stays empty.
        Assert.Equal("", scene.inker.storyText.text);
    }

    [Fact]
    public void SwipesTakeTheirChoiceAndBringTheNextCharacter()
    {
        GameScene scene = Started();

        // Each new card is dealt face down and turns over.
        Assert.True(Swiped(scene, 1));
        Assert.StartsWith("A wanderer climbs up behind you.", scene.inker.storyText.text);
        AssertFront(scene, "Wanderer");
        // After the flip the card rests back at the origin.
        Assert.True(new Vector3(0, 0, 0) == scene.card.transform.localPosition);

        Assert.True(Swiped(scene, -1));
        Assert.StartsWith("In the valley a merchant", scene.inker.storyText.text);
        AssertFront(scene, "Merchant");
        Assert.Contains("backgroundView/Village", UIView.Visible);
        Assert.DoesNotContain("backgroundView/Mountain", UIView.Visible);
    }

    [Fact]
    public void ShortDragSpringsBackWithNoChoice()
    {
        GameScene scene = Started();
        string before = scene.inker.storyText.text;

        // The drag carries the card to x 84, yet on release nothing is chosen: position, rotation,
        // story text and the answer all return to their earlier state.
        Assert.Equal(84, scene.ShortDrag(20, 0).x, 3);
        scene.RunUntilIdle();

        Assert.True(new Vector3(0, 0, 0) == scene.card.transform.localPosition);
        Assert.True(Quaternion.identity == scene.card.transform.rotation);
        Assert.Equal(before, scene.inker.storyText.text);
        Assert.False(scene.cardParts.rightAnswer.activeSelf);

        // Out past the dead zone and back inside it in one gesture, on either card: the answer
        // slides out and back, and the game settles.
        foreach (Func<GameScene> make in new Func<GameScene>[] { () => Started(), () => new GameScene(GameScene.ShippedStory) })
        {
            scene = make();
            scene.Press();
            for (int i = 0; i < 8; i++)
                scene.Drag(i < 5 ? 20 : -20, 0);
            scene.Release();
            scene.RunUntilIdle();
            Assert.False(Engine.Busy);
            Assert.True(new Vector3(0, 190, 0) == ((RectTransform)scene.Current.answerBox.transform).anchoredPosition3D);
            Assert.False(scene.Current.rightAnswer.activeSelf);
        }
    }

    [Fact]
    public void TapFlipsToTheDescriptionAndBack()
    {
        GameScene scene = Started();

        Tapped(scene);
        Assert.True(scene.cardParts.back.activeInHierarchy);
        Assert.True(scene.cardParts.backText.activeInHierarchy);
        Assert.False(scene.cardParts.front.activeInHierarchy);
        Assert.StartsWith("He has kept the pass", scene.cardParts.description.text);
        Assert.True(scene.cardParts.ghostClicker.activeInHierarchy);

        Tapped(scene);
        AssertFront(scene, "Hermit");
        Assert.False(scene.cardParts.ghostClicker.activeInHierarchy);
    }

    [Fact]
    public void VerticalDragMovesTheFlippedCardByTheWholeDrag()
    {
        // Covers both the tutorial card and a story card, and each must show the ghost clicker
        // after a tap.
        foreach (GameScene scene in new[] { new GameScene(GameScene.ShippedStory), Started() })
        {
            Tapped(scene);
            Assert.True(scene.Current.ghostClicker.activeInHierarchy);

            // Three drag events of 20 each move the card 3.5 apiece.
            Assert.Equal(10.5f, scene.ShortDrag(0, 20).y, 3);
        }
    }

    [Fact]
    public void LastLineEndsTheGame()
    {
        GameScene scene = Started();
        Swiped(scene, -1);
        // This swipe is left unsettled, so gameover is set at once. A hundred Step frames remove
        // the card view but do not yet bring the Ending background or hide the story box.
        scene.Swipe(1);

        Assert.True(scene.inker.gameover);
        for (int i = 0; i < 100; i++)
            Engine.Frame(GameScene.Step);
        Assert.DoesNotContain("General/CardView", UIView.Visible);
        Assert.DoesNotContain("backgroundView/Ending", UIView.Visible);
        Assert.True(scene.storyBox.activeInHierarchy);

        // Only a full settle leaves the Ending background as the sole visible view and hides the
        // story box.
        scene.RunUntilIdle();
        Assert.Equal(new[] { "backgroundView/Ending" }, UIView.Visible);
        Assert.False(scene.storyBox.activeInHierarchy);
    }

    [Fact]
    public void TagSlotsSkipNullAndFireOnlyOnChange()
    {
        // TranceEvent hands each announced location to locations.Add, so the list records every
        // location event in order.
        List<string> locations = new List<string>();
        GameScene scene = new GameScene(TagStory);
        scene.inker.TranceEvent.AddListener(locations.Add);
        scene.Swipe(1);
        scene.RunUntilIdle();
        Assert.Equal(new[] { "Mountain" }, locations);
        Assert.Equal("event:/L1", scene.inker.swipeLeft);
        Assert.Equal("event:/R1", scene.inker.swipeRight);
        // After knot one the card transform is tweening, and the tap that follows must leave no
        // tween running.
        Assert.True(DOTween.IsTweening(scene.card.transform));

        Tapped(scene);
        Assert.False(DOTween.IsTweening(scene.card.transform));
        Tapped(scene);

        Swiped(scene, 1);
        // Each story line ends with a newline. Knot two's character and sound slots are Null, so
        // the Hermit and knot one's events carry over. Mountain repeats, so no new location fires.
        Assert.Equal("Two\nand more.\n", scene.inker.storyText.text);
        Assert.Equal("Hermit", scene.inker.currentChar);
        Assert.Equal("Hermit", scene.cardParts.title.text);
        Assert.Equal("event:/L1", scene.inker.swipeLeft);
        Assert.Equal(new[] { "Mountain" }, locations);
        Assert.False(DOTween.IsTweening(scene.card.transform));

        Swiped(scene, -1);
        Assert.StartsWith("Three", scene.inker.storyText.text);
        // Village differs from the last location, so it fires, and knot three's sound events
        // replace the old ones.
        Assert.Equal(new[] { "Mountain", "Village" }, locations);
        Assert.Equal("event:/L2", scene.inker.swipeLeft);
        Assert.Equal("event:/R2", scene.inker.swipeRight);
        Assert.False(DOTween.IsTweening(scene.card.transform));
    }

    [Fact]
    public void MakeChoiceIgnoresOtherDirectionsAndAnEndedStory()
    {
        GameScene scene = Started();
        string before = scene.inker.storyText.text;
        // Only 0 and 2 are tried here, and neither changes the text or the right-swipe label.
        scene.inker.MakeChoice(0);
        scene.inker.MakeChoice(2);
        Assert.Equal(before, scene.inker.storyText.text);
        Assert.Equal("Listen to him", scene.inker.rightSwipe.text);

        // A one-knot story with no choices is already over once Started returns, and a later
        // MakeChoice(1) leaves its text untouched.
        scene = Started("-> only\n=== only ===\nThe only line. #Hermit #Mountain #1 #1 #Null #Null");
        Assert.True(scene.inker.gameover);
        scene.inker.MakeChoice(1);
        Assert.Equal("The only line.\n", scene.inker.storyText.text);
    }
}
