// Stand-in for the ink runtime (Ink.Runtime), which no registry serves. It reads a small subset of
// ink source instead of compiled JSON: "=== knot ===" starts a knot; "Text #tag #tag" is a line;
// "* [Choice] -> knot" (or "+") is a choice; "-> knot" diverts; "-> END", "-> DONE" or the end of
// a knot ends the story, which starts at the top.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ink.Runtime
{
    public class Choice
    {
        public string text;
        public int index;
        internal string target;
    }

    public class Story
    {
        readonly Dictionary<string, List<string>> knots = new Dictionary<string, List<string>>();
        List<string> lines = new List<string>();
        int position;

        public List<string> currentTags { get; private set; } = new List<string>();
        public List<Choice> currentChoices { get; private set; } = new List<Choice>();

        public Story(string text)
        {
            knots[""] = lines;
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l != ""))
            {
                if (line.StartsWith("==="))
                    knots[line.Trim('=', ' ')] = lines = new List<string>();
                else
                    lines.Add(line);
            }
            Divert("");
        }

        public bool canContinue => currentChoices.Count == 0 && position < lines.Count;

        /// <summary>
        /// Reads the next line and its tags; the choices that follow it are offered then.
        /// </summary>
        public string Continue()
        {
            if (!canContinue)
                throw new InvalidOperationException("Can't continue: the story has ended or waits for a choice");
            string[] parts = lines[position++].Split('#');
            currentTags = parts.Skip(1).Select(tag => tag.Trim()).ToList();
            FollowDiverts();
            while (position < lines.Count && (lines[position][0] == '*' || lines[position][0] == '+'))
            {
                string choice = lines[position++];
                int open = choice.IndexOf('['), close = choice.IndexOf(']');
                currentChoices.Add(new Choice
                {
                    text = choice.Substring(open + 1, close - open - 1),
                    index = currentChoices.Count,
                    target = choice.Substring(choice.IndexOf("->", close) + 2).Trim()
                });
            }
            return parts[0].Trim() + "\n";
        }

        public string ContinueMaximally()
        {
            string text = "";
            while (canContinue)
                text += Continue();
            return text;
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            if (choiceIdx < 0 || choiceIdx >= currentChoices.Count)
                throw new ArgumentOutOfRangeException(nameof(choiceIdx), "choice out of range");
            string target = currentChoices[choiceIdx].target;
            currentChoices = new List<Choice>();
            Divert(target);
        }

        void Divert(string knot)
        {
            lines = knot == "END" || knot == "DONE" ? new List<string>() : knots[knot];
            position = 0;
            FollowDiverts();
        }

        void FollowDiverts()
        {
            if (position < lines.Count && lines[position].StartsWith("->"))
                Divert(lines[position].Substring(2).Trim());
        }
    }
}
