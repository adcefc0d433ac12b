/*
 * CatchView hides the backgroundView category, then shows the view its string names, so one
 * background shows at a time. Once the sibling Inker reports gameover, Wait hides the card view,
 * then after five more seconds shows the Ending background and hides storyBox.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.Events;

public class BackgroundManager : MonoBehaviour
{
    TranceEvent m_event = new TranceEvent();
    bool done;
    public GameObject storyBox;

    void Start() 
    {
        m_event.AddListener(CatchView);
    }

    public void CatchView(string str)
    {
        print("Catched");
        UIView.HideViewCategory("backgroundView");
        print(str);
        UIView.ShowView("backgroundView", str);
    }

    void Update() 
    {
        if(!done && GetComponent<Inker>().gameover)
        {
            // Set before Wait starts, so later frames don't start it again.
            done = true;
            StartCoroutine(Wait());
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(1.5f);
        UIView.HideView("General", "CardView");
        yield return new WaitForSeconds(5);
        UIView.HideViewCategory("backgroundView");
        UIView.ShowView("backgroundView", "Ending");
        storyBox.SetActive(false);
        yield return null;
    }


}
