// Stand-in for Fungus's SayDialog and Writer: the writer types a line into a UI Text over simulated time,
// turning Fungus text tags into rich text, and can wait for the player's input before calling back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{
    public class SayDialog : MonoBehaviour
    {
        [SerializeField] protected Text storyText;
        [SerializeField] protected Writer writer;

        protected Character speakingCharacter;
    }

    public class Writer : MonoBehaviour
    {
        // Written into when set, else the Text on this GameObject.
        [SerializeField] protected Text targetText;
        [SerializeField] protected float writingSpeed = 60f;

        // One Write call: Stop or the end of the line ends it, calling onComplete once.
        sealed class Line
        {
            internal Action onComplete;
            internal bool ended;
        }

        Line current;
        bool inputFlag;

        public bool IsWriting { get { return current != null; } }
        public bool IsWaitingForInput { get; private set; }

        /// <summary>
        /// The stopAudio and audioClip arguments are ignored, so no typing sound plays, unlike
        /// Fungus, whose writer plays the clip while it types.
        /// </summary>
        public virtual IEnumerator Write(string content, bool clear, bool waitForInput, bool stopAudio, AudioClip audioClip, Action onComplete)
        {
            End(current);
            var line = new Line { onComplete = onComplete };
            current = line;

            Text text = targetText != null ? targetText : GetComponent<Text>();
            string before = clear || text == null ? "" : text.text;
            var written = new StringBuilder();
            var closing = new List<string>();
            Action show = () =>
            {
                if (text == null) return;
                var sb = new StringBuilder(before).Append(written);
                for (int k = closing.Count - 1; k >= 0; k--) sb.Append(closing[k]);
                text.text = sb.ToString();
            };
            show();

            content = content ?? "";
            double budget = 0;
            bool exit = false;
            for (int i = 0; i < content.Length && !exit; i++)
            {
                char c = content[i];
                int end = c == '{' ? content.IndexOf('}', i + 1) : -1;
                if (end < 0)
                {
                    if (writingSpeed > 0f)
                    {
                        while (budget < 1 - 1e-6)
                        {
                            yield return null;
                            if (line.ended) yield break;
                            budget += writingSpeed * Time.deltaTime;
                        }
                        budget -= 1;
                    }
                    written.Append(c);
                    show();
                    continue;
                }

                string tag = content.Substring(i + 1, end - i - 1);
                i = end;
                // Only the b, i, color, w, wi and x tags are handled; any other tag, including
                // Fungus's {s=} speed and {c} clear tags, is dropped without effect.
                if (tag == "b" || tag == "i")
                {
                    written.Append("<" + tag + ">");
                    closing.Add("</" + tag + ">");
                }
                else if (tag.StartsWith("color="))
                {
                    written.Append("<" + tag + ">");
                    closing.Add("</color>");
                }
                else if (tag == "/b" || tag == "/i" || tag == "/color")
                {
                    string close = "<" + tag + ">";
                    int open = closing.LastIndexOf(close);
                    if (open < 0) continue;
                    closing.RemoveAt(open);
                    written.Append(close);
                }
                else if (tag == "w" || tag.StartsWith("w="))
                {
                    float seconds = 1f;
                    if (tag.Length > 2) float.TryParse(tag.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                    for (float t = 0f; t < seconds - 1e-4f; t += Time.deltaTime)
                    {
                        yield return null;
                        if (line.ended) yield break;
                    }
                }
                else if (tag == "wi")
                {
                    yield return WaitForInput(line);
                    if (line.ended) yield break;
                }
                else if (tag == "x")
                {
                    exit = true;
                }
                show();
            }

            if (waitForInput && !exit)
            {
                yield return WaitForInput(line);
                if (line.ended) yield break;
            }
            End(line);
        }

        IEnumerator WaitForInput(Line line)
        {
            inputFlag = false;
            IsWaitingForInput = true;
            while (true)
            {
                yield return null;
                if (line.ended) yield break;
                // Unlike Fungus, whose writer hears input only through OnNextLineEvent, this stub
                // also polls the Submit button and the left mouse button itself.
                if (inputFlag || Input.GetButtonDown("Submit") || Input.GetMouseButtonDown(0)) break;
            }
            inputFlag = false;
            IsWaitingForInput = false;
        }

        void End(Line line)
        {
            if (line == null || line.ended) return;
            line.ended = true;
            if (current == line)
            {
                current = null;
                IsWaitingForInput = false;
            }
            line.onComplete?.Invoke();
        }

        public virtual void Stop()
        {
            End(current);
        }

        public virtual void OnNextLineEvent()
        {
            if (IsWaitingForInput) inputFlag = true;
        }
    }
}
