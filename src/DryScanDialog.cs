/*
 * Shows a line of dialog in which tagged sentences, written {dd=id}...{/dd}, are tinted and made
 * clickable. Execute turns each tag pair into a color tag, writes the text, and then lays
 * highlight pieces over each sentence's on-screen lines. Clicking a highlight records the block
 * paired with that sentence and advances the writer. After the final wait, onComplete receives the
 * chosen block, or null if none was clicked, and the dialog hides and destroys the highlights. The
 * private position helpers lay out storyText's current text again with a fresh TextGenerator and
 * read character quads to place the highlight pieces.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class DryScanDialog : DryDialog
{
    [SerializeField] private GameObject textSelectionPrefab;
    [SerializeField] private GameObject highlightsParent;

    [System.Serializable]
    public class DebatableSentence
    {
        /// <summary>
        /// Character index of the opening tag in the raw, untransformed text.
        /// </summary>
        public int index;
        public string sentence;
        public string id;
        public UnityEngine.Color color;
    };

    [System.Serializable]
    public class SentenceBlock
    {
        /// <summary>
        /// Blocks are matched to sentences by list order, not by this id, so the blocks list needs
        /// at least one entry per tagged sentence.
        /// </summary>
        public Fungus.Block block;
        public string id;
    }

    public virtual IEnumerator Execute(string text, List<SentenceBlock> blocks, List<Color32> colorsList, bool waitForInput, bool instantComplete, string stringID, System.Action<Fungus.Block> onComplete)
    {
        List<DebatableSentence> sentences = new List<DebatableSentence>();

        // Each color is requeued after use, so colors cycle: with two colors and three sentences
        // the third sentence reuses the first color.
        Queue<Color32> colors = new Queue<Color32>(colorsList);

        // The lazy capture stops at the first '}', and group 1 holds the sentence id.
        string pattern = "\\{dd=(.*?)\\}";
        Regex startRegex = new Regex(pattern);

        string endPattern = "\\{/dd\\}";
        Regex endRegex = new Regex(endPattern);

        string finalText = text;

        Match mStart = startRegex.Match(finalText);
        // Both tags are matched on the raw text, and the n-th opener is paired with the n-th
        // closer, so the tags cannot be nested.
        Match mEnd = endRegex.Match(finalText);

        while (mStart.Success)
        {
            if (!mEnd.Success)
            {
                Debug.LogError("Debatable sentence tag not closed!");
                break;
            }

            // The sentence is cut from the raw text between the two tags, so any other markup
            // inside stays in it.
            string sentence = text.Substring(mStart.Index + mStart.Value.Length, mEnd.Index - (mStart.Index + mStart.Value.Length));
            Color32 color = colors.Dequeue();

            DebatableSentence debatable = new DebatableSentence();

            debatable.id = mStart.Groups[1].Value;
            debatable.sentence = sentence;
            debatable.index = mStart.Index;
            debatable.color = color;

            sentences.Add(debatable);

            // Earlier tags have already been replaced, so replacing only the first match hits the
            // current one; r=255, g=0, b=0, a=255 gives "{color=#FF0000FF}".
            finalText = startRegex.Replace(finalText, "{" + string.Format("color=#{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a) + "}", 1);
            finalText = endRegex.Replace(finalText, "{/color}", 1);

            colors.Enqueue(color);

            mStart = mStart.NextMatch();
            mEnd = mEnd.NextMatch();
        }

        // The show animation is started without waiting, so it plays while the text is written.
        StartCoroutine(ShowDialog(0.45f));

        yield return StartCoroutine(Write(finalText, true, false, true, true, stringID, null));

        //Wait until the next phase
        yield return null;
        
        // Stays null unless a highlight is clicked before the final Write returns.
        Fungus.Block selected = null;
        int i = 0;
        List<GameObject> highlights = new List<GameObject>();

        foreach (var sentence in sentences)
        {
            // The block is copied into a per-iteration local, so each highlight's click selects
            // its own block.
            Fungus.Block toSelect = blocks[i].block;

            GameObject o = Instantiate(textSelectionPrefab, highlightsParent.transform, false);
            DialogHighlight highlight = o.GetComponent<DialogHighlight>();

            highlight.Init(delegate
            {
                selected = toSelect;
                writer.OnNextLineEvent();
            });

            highlights.Add(highlight.gameObject);

            // The first occurrence in the displayed text is used, so two identical sentences both
            // highlight the first.
            int index = storyText.text.IndexOf(sentence.sentence);

            // Start character of the piece being built; each pass covers the part of the sentence
            // on one rendered line.
            int consumed = index;

            do
            {
                #region Highlight line number calculation

                int startLine = 0;
                for (int lineNumber = 0; lineNumber < storyText.cachedTextGenerator.lines.Count; lineNumber++)
                {
                    if (lineNumber < storyText.cachedTextGenerator.lines.Count - 1)
                    {
                        if (consumed >= storyText.cachedTextGenerator.lines[lineNumber].startCharIdx && consumed < storyText.cachedTextGenerator.lines[lineNumber + 1].startCharIdx)
                        {
                            startLine = lineNumber;
                            break;
                        }
                    }
                    else
                    {
                        startLine = lineNumber;
                    }
                }

                int endChar = 0;
                if (startLine < storyText.cachedTextGenerator.lines.Count - 1)
                {
                    endChar = storyText.cachedTextGenerator.lines[startLine + 1].startCharIdx;
                }
                else
                {
                    endChar = storyText.cachedTextGenerator.characterCount - 1;
                }

                #endregion

                int start = consumed;
                // With index 40 and length 10, the last character 49 is below endChar 60, so end
                // becomes 50 and the loop stops. With length 30, end is capped at 60 and the next
                // pass resumes at 61.
                int end = Mathf.Min(index + sentence.sentence.Length - 1, endChar);

                if (index + sentence.sentence.Length - 1 < endChar)
                {
                    end++;
                }

                Vector3 startPos = GetCharacterLeftPosition(start);
                Vector3 endPos = GetCharacterRightPosition(end);

                // When the piece begins at or before the line's first character, the left edge is
                // taken from the following character instead.
                if (start <= storyText.cachedTextGenerator.lines[startLine].startCharIdx)
                {
                    startPos = GetCharacterLeftPosition(start + 1);
                }
                
                highlight.CreateHighlightPiece(sentence.color, startPos, endPos);

                consumed = end + 1;
            } while (consumed < index + sentence.sentence.Length);

            i++;
        }

        // This second Write waits for input, which a highlight click also triggers through
        // OnNextLineEvent.
        yield return StartCoroutine(Write(string.Empty, false, true, true, false, stringID, null));

        if (onComplete != null)
            onComplete(selected);

        // Highlights are destroyed only once the hide animation has finished.
        StartCoroutine(HideDialog(0.45f, delegate
        {
            foreach (GameObject highlight in highlights)
                Destroy(highlight);
        }));
    }

    //Gets the half-way between the line before the specified character and its own line.
    private Vector3 GetCharacterAveragePosition(int charIndex)
    {
        // X is the center of the four corners of the quad, and y is the cursor line minus half the
        // font size, without canvas scaling.
        string storedText = storyText.text;

        if (charIndex >= storedText.Length)
        {
            Debug.LogError("Out of text bound");
        }

        TextGenerator generator = new TextGenerator(storedText.Length);
        generator.Populate(storedText, storyText.GetGenerationSettings(storyText.gameObject.GetComponent<RectTransform>().rect.size));

        // Uses four vertices per character, tags and newlines included, and takes the quad of the
        // character before charIndex. For example, charIndex 10 gives 10*4-4 = 36.
        var vertexIndex = charIndex * 4 - 4;

        if (vertexIndex < generator.vertexCount)
        {
            var position = (generator.verts[vertexIndex].position + generator.verts[vertexIndex + 1].position + generator.verts[vertexIndex + 2].position + generator.verts[vertexIndex + 3].position) / 4f;
            position.y = generator.characters[charIndex].cursorPos.y - storyText.fontSize / 2f;
            return position;
        }

        Debug.LogError("Out of text bound");
        return new Vector3(0, 0, 0);
    }

    private Vector3 GetCharacterBasePosition(int charIndex)
    {
        // This takes the same left-edge midpoint and scaled y as GetCharacterLeftPosition.
        string storedText = storyText.text;

        if (charIndex >= storedText.Length)
        {
            Debug.LogError("Out of text bound");
        }

        TextGenerator generator = new TextGenerator(storedText.Length);
        generator.Populate(storedText, storyText.GetGenerationSettings(storyText.gameObject.GetComponent<RectTransform>().rect.size));

        var vertexIndex = charIndex * 4 - 4;

        if (vertexIndex < generator.vertexCount)
        {
            var position = (generator.verts[vertexIndex].position + generator.verts[vertexIndex + 3].position) / 2f;
            position.y = generator.characters[charIndex].cursorPos.y - storyText.fontSize / 2f * storyText.canvas.scaleFactor;
            return position / storyText.canvas.scaleFactor;
        }

        Debug.LogError("Out of text bound");
        return new Vector3(0, 0, 0);
    }

    //Gets the information relative to the left-middle of the character.
    private Vector3 GetCharacterLeftPosition(int charIndex)
    {
        // An index past the text only logs an error and carries on; a vertex index past the
        // generated vertices returns the zero vector.
        string storedText = storyText.text;

        if (charIndex >= storedText.Length)
        {
            Debug.LogError("Out of text bound");
        }

        TextGenerator generator = new TextGenerator(storedText.Length);
        generator.Populate(storedText, storyText.GetGenerationSettings(storyText.gameObject.GetComponent<RectTransform>().rect.size));

        var vertexIndex = charIndex * 4 - 4;

        if (vertexIndex < generator.vertexCount)
        {
            // Vertices 0 and 3 form the quad's left edge; the result is divided by the canvas
            // scale factor to turn generator pixels into local units.
            var position = (generator.verts[vertexIndex].position + generator.verts[vertexIndex + 3].position) / 2f;
            position.y = generator.characters[charIndex].cursorPos.y - storyText.fontSize / 2f * storyText.canvas.scaleFactor;
            return position / storyText.canvas.scaleFactor;
        }

        Debug.LogError("Out of text bound");
        return new Vector3(0, 0, 0);
    }

    //Gets the information relative to the right-middle of the character.
    private Vector3 GetCharacterRightPosition(int charIndex)
    {
        string storedText = storyText.text;

        if (charIndex >= storedText.Length)
        {
            Debug.LogError("Out of text bound");
        }

        TextGenerator generator = new TextGenerator(storedText.Length);
        generator.Populate(storedText, storyText.GetGenerationSettings(storyText.gameObject.GetComponent<RectTransform>().rect.size));

        var vertexIndex = charIndex * 4 - 4;

        if (vertexIndex < generator.vertexCount)
        {
            // Vertices 1 and 2 form the quad's right edge, and y and scaling are handled as in the
            // left version.
            var position = (generator.verts[vertexIndex + 1].position + generator.verts[vertexIndex + 2].position) / 2f;
            position.y = generator.characters[charIndex].cursorPos.y - storyText.fontSize / 2f * storyText.canvas.scaleFactor;
            return position / storyText.canvas.scaleFactor;
        }

        Debug.LogError("Out of text bound");
        return new Vector3(0, 0, 0);
    }
}
