/*
 * Runs the Ink story behind the main card. It turns the character and background asset lists into
 * name lookups, starts the story with music and ambience, and shows each chunk of text with its
 * two choices on the swipe labels. Each line's tags are read by position to update the card face,
 * background, music and ambience parameters, a one-shot effect and the swipe sounds. MakeChoice
 * maps a swipe to a choice index and advances the text, and LoadStoryChunk raises gameover once no
 * choices remain. StartGame must run before Refresh, ReadTagData or MakeChoice, because it creates
 * the Story they all use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Ink.Runtime;
using TMPro;
using Characters;
using Backgrounds;
using FMODUnity;

public class Inker : MonoBehaviour
{

    /*
    This script is responsible for: reading the tags from the Ink file (background,ambient,sfx,card imagery and information), populating the card
    and updating the story. 
    */


    [Header("Ink Data")]
    [SerializeField]
    private TextAsset inkData;


    //Elements for the game (card, story.)
    [Header("Game Elements")]
    public Image cardBackground;
    public Animation cardAnimation;
    public Image cardImage;
    public TextMeshProUGUI cardTitle_one, cardTitle_two, cardBack;
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI rightSwipe;
    public TextMeshProUGUI leftSwipe;
    /// <summary>
    /// Set when a chunk ends with no choices pending. Nothing in this class clears it.
    /// </summary>
    public bool gameover;
    /// <summary>
    /// True when the latest character tag named a different character than the previous one.
    /// </summary>
    public bool newChar;

    [Header("Music")]
    FMOD.Studio.EventInstance m_instanceMusic;
    FMOD.Studio.EventInstance m_instanceAmbient;
    /// <summary>
    /// Instance for the per-line effect, replaced each time a line names one.
    /// </summary>
    FMOD.Studio.EventInstance m_instanceSfx;

    [EventRef]
    public string music;

    [EventRef]
    public string ambient;

    [EventRef]
    public string startSfx;

    [EventRef]
    public string swipeLeft;

    [EventRef]
    public string swipeRight;

    /// <summary>
    /// Raised with the background name whenever the location tag changes.
    /// </summary>
    public TranceEvent TranceEvent;

    /// <summary>
    /// Last location and character applied. New tags are compared against them, so a repeated
    /// location is skipped and a repeated character leaves newChar false.
    /// </summary>
    public string currentLocation;
    public string currentChar;

    public GameObject card;

    //Sets up the dictionaries (unity lists -> dictionaries)
    private void Awake()
    {
        // The lookups are built in Awake so they exist before StartGame uses them.
        SetupGameData();

        m_instanceMusic = RuntimeManager.CreateInstance(music);
        m_instanceAmbient = RuntimeManager.CreateInstance(ambient);

    }







    private void Start()
    {
    }



    public void StartGame()
    {
        // Builds the runtime story from the assigned Ink asset's text. Each call creates a new
        // Story, starting from the beginning.
        m_story = new Story(inkData.text);
        m_instanceMusic.start();
        m_instanceAmbient.start();
        Refresh();
    }


    //Lists to dictionaries
    [Header("Runtime Data")]
    public List<Characters.Characters> characterTiles = new List<Characters.Characters>();
    public Dictionary<string, Characters.Characters> characters = new Dictionary<string, Characters.Characters>();
    
    public List<Backgrounds.Backgrounds> backgroundTiles = new List<Backgrounds.Backgrounds>();
    public Dictionary<string, Backgrounds.Backgrounds> backgrounds = new Dictionary<string, Backgrounds.Backgrounds>();
    private void SetupGameData()
    {
        foreach(Characters.Characters chr in characterTiles)
        {
            // Dictionary.Add throws on a repeated or null name, so every tile needs a distinct
            // name.
            characters.Add(chr.tileName, chr);
        }
        foreach(Backgrounds.Backgrounds back in backgroundTiles)
        {
            backgrounds.Add(back.backgroundName, back);
        }
    }

    private void Refresh()
    {
        //update text
        storyText.text = LoadStoryChunk();

        //update choices

        if (m_story.currentChoices.Count != 0)
        {

            // The first choice goes to the right swipe and the second to the left, so every branch
            // must offer at least two choices.
            rightSwipe.text = m_story.currentChoices[0].text;
            leftSwipe.text = m_story.currentChoices[1].text;
        }
    }

    //Ink story, read tags here.
    private Story m_story;

    //Read tag data - if there are tags, update via tags.
    public void ReadTagData()
    {
        if (m_story.currentTags.Count != 0)
        {
            List<string> tags = m_story.currentTags;
            UpdateViaTags(ref tags);
        }
    }


    private void UpdateViaTags(ref List<string> tags)
    {
        // Each handler reads a fixed slot, so a tagged line must carry all six tags. The literal
        // Null marks a slot to leave unchanged.
        UpdateCardInformation(ref tags);
        UpdateBackgroundInformation(ref tags);
        UpdateMusicInformation(ref tags);
        UpdateAmbientInformation(ref tags);
        UpdateStartSfxInformation(ref tags);
        UpdateSwipeSfxInformation(ref tags);
    }


       /*
    Tag structure in ink is as follows : 
    # Character name #Background name #song # ambient #sfx # sound for going left / sound for going right
    */ 

    private void UpdateCardInformation(ref List<string> tags)
    {
        if (m_story.currentTags[0] != "Null")
        {
            if (currentChar != m_story.currentTags[0]) { currentChar = m_story.currentTags[0]; newChar = true; }
            else { newChar = false; }
            // The character tag must match a tile's name, or the lookup throws
            // KeyNotFoundException.
            cardImage.sprite = characters[tags[0]].tileSprite;
            cardTitle_one.text = characters[tags[0]].tileTitle;
            cardTitle_two.text = characters[tags[0]].tileTitle;
            cardBack.text = characters[tags[0]].tileDescription;
        }
    }

    private void UpdateBackgroundInformation(ref List<string> tags)
    {
        if (m_story.currentTags[1] != "Null" && currentLocation != m_story.currentTags[1])
        {
            TranceEvent.Invoke(m_story.currentTags[1]);
            currentLocation = m_story.currentTags[1];

        }
    }

    private void UpdateMusicInformation(ref List<string> tags)
    {
        if (m_story.currentTags[2] != "Null")
        {
            // float.Parse uses the current culture and throws on non-numeric text. The parsed
            // value becomes the event's SceneIndex parameter.
            float index = float.Parse(m_story.currentTags[2]);
            m_instanceMusic.setParameterByName("SceneIndex", index);

        }
    }
    private void UpdateAmbientInformation(ref List<string> tags)
    {
        if (m_story.currentTags[3] != "Null")
        {
            float index = float.Parse(m_story.currentTags[3]);
            m_instanceAmbient.setParameterByName("SceneIndex", index);
        }
    }

    private void UpdateStartSfxInformation(ref List<string> tags)
    {
        // The previous effect fades out on every tagged line, even when this slot is Null.
        m_instanceSfx.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if (m_story.currentTags[4] != "Null")
        {
            // The tag is used as an FMOD event path and replaces startSfx.
            startSfx = m_story.currentTags[4];
            m_instanceSfx = RuntimeManager.CreateInstance(startSfx);
            m_instanceSfx.start();
        }
    }

    private void UpdateSwipeSfxInformation(ref List<string> tags)
    {
        if (m_story.currentTags[5] != "Null")
        {
            // The slot holds two event paths joined by &, left first. Without an & the second
            // index throws.
            string[] swipeSounds = m_story.currentTags[5].Split('&');

            swipeLeft = swipeSounds[0];
            swipeRight = swipeSounds[1];

        }
    }

    //Player choice, -1) left swipe (second choice) 1) right swipe (first choice)
    public void MakeChoice(int direction)
    {
        // A swipe of -1 picks choice 1 and +1 picks choice 0. Any other value, or a state with no
        // choices, does nothing.
        if(m_story.currentChoices.Count != 0)
        {
            if (direction == -1)
            {

                RuntimeManager.PlayOneShot(swipeLeft, transform.position);
                m_story.ChooseChoiceIndex(1);
                Refresh();
            }

            else if (direction == 1)
            {
                RuntimeManager.PlayOneShot(swipeRight, transform.position);
                m_story.ChooseChoiceIndex(0);
                Refresh();
            }
        }
        
    }

    //Loads next part of the story
    private string LoadStoryChunk()
    {
        string text = "";
        // Returns empty text when the story cannot continue.
        if (m_story.canContinue)
        {
            // With no choice pending, the story is continued up to its next choices.
            if (m_story.currentChoices.Count == 0)
                text = m_story.ContinueMaximally();
            else
                text = m_story.Continue();
        }

        if(m_story.currentChoices.Count == 0)
        {
            gameover = true;
        }
        return text;
    }

    
}

/// <summary>
/// A serializable string UnityEvent, so background listeners can be wired in the inspector.
/// </summary>
[System.Serializable]
public class TranceEvent : UnityEvent<String>
{

}
