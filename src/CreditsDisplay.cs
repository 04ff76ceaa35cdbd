/*
 * Lays out a credits list as TextMesh children of this object, stacking sections downward from its
 * local origin. Initialize loads the text prefab, then calls AddCreditSection once per section.
 * Each section places a header and hands its names to AddName. AddName arranges names in one or
 * more columns and splits any parenthetical note into a dimmer second text. The shared height
 * field is the vertical cursor: each step adds to it, and each text is placed at minus its current
 * value, so call order is top-to-bottom screen order. After layout the whole block is positioned,
 * and on mobile it is also shifted and shrunk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreditsDisplay : MonoBehaviour
{
    private const float NAME_GAP_Y = 12f;
    private const float NAMES_OFFSET_X = 50f;
    private const int HEADER_FONT_SIZE_LARGE = 46;
    private const int HEADER_FONT_SIZE_SMALL = 28;
    /// <summary>
    /// The large gap separates ordinary sections, while the 6-unit small gap lets a small-header
    /// section sit right under the previous one.
    /// </summary>
    private const float HEADER_GAP_Y_LARGE = 82f;
    private const float HEADER_GAP_Y_SMALL = 6f;
    private const int NAME_FONT_SIZE = 28;

    /// <summary>
    /// These lists collect the created header and name texts; note texts are not added to either.
    /// </summary>
    private List<TextMesh> headerTexts;
    private List<TextMesh> nameTexts;

    /// <summary>
    /// This is the running layout cursor in local units, growing downward; it starts at 0 and
    /// Initialize does not reset it.
    /// </summary>
    private float height;
    private GameObject textPrefabGO;
    /// <summary>
    /// The alphas are 0.28 for headers, 0.84 for names and 0.24 for notes, so names stand out and
    /// headers and notes recede.
    /// </summary>
    private Color headerColor = new Color(1f, 1f, 1f, 0.28f);
    private Color nameColor = new Color(1f, 1f, 1f, 0.84f);
    private Color nameNoteColor = new Color(1f, 1f, 1f, 0.24f);

    public void Initialize()
    {
        transform.localScale = Vector3.one;
        headerTexts = new List<TextMesh>();
        nameTexts = new List<TextMesh>();
        // The prefab must be loaded before any section is added, because AddText instantiates it
        // for every line of text.
        textPrefabGO = (GameObject)Resources.Load("Prefabs/UI/CreditsText");

        AddCreditSection("    Credits", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 1, new String[]
        {
            "      my most profound gratitudes\n      to the following people <3"
        });

        // Adds an extra 260-unit gap below the intro block, before the first named section.
        height += 260f;

        AddCreditSection("Playtesters/Feedback Givers", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Aaron Mills",
            "Benny Carver",
            "RJ Porter",
            "Kevin Marsh",
            "Ethan Brooks",
            "Felix Arden",
            "Henry Vale",
            "Oscar Reed",
            "quillwhisk",
            "Victor Hale",
            "Simon Ward",
            "Peter Lane",
            "Paul Dorsey",
            "Noam Fisher",
            "Derek Stone",
            "Martin Crowe",
            "Leo Park",
            "Adam Clarke",
            "Hugo Marchand",
            "Nick Ferraro",
            "Ryan Holt",
            "Gavin Shaw"
        });

        // These calls add single-column rows outside any section; the empty string shows nothing
        // but still advances height by 40, so it acts as a spacer row.
        AddName("Everyone else who played Linelight at\nany conference! You are all special.");
        AddName(String.Empty);

        AddCreditSection("Cynotia Zalriro", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Cynotia Zalriro"
        });

        AddCreditSection("Marketing / PR", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Novy Unlimited"
        });

        // A small font with the small gap makes this read as a subsection of the one above.
        AddCreditSection("Additional Marketing Support", CreditsDisplay.HEADER_FONT_SIZE_SMALL, HEADER_GAP_Y_SMALL, 1, new String[]
        {
            "Anton van Berg",
            "Emma Doyle"
        });

        AddCreditSection("Publishing Support", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Benny Carver"
        });

        AddCreditSection("Localization", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Felix Arden",
            "Henry and Lina Vale",
            "Irina Sokol",
            "Vera Lindqvist",
            "Julien Moreau",
            "Hugo Marchand",
            "Mateo Ruiz"
		});

        AddCreditSection("Special Thanks", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 1, new String[]
        {
            "Clara Wendt (my wonderful Sony rep!)",
            "Ethan Brooks (too many reasons to fit here)",
            "Robert M. Hayes",
            "Sam Kowal",
            "Henry Vale (advice)",
            "Noam Fisher (advice, motivation)",
            "Martin Crowe (advice, free sleeping quarters)",
            "Arthur Quill",
            "Ruth Fisher-Quinn (advice)",
            "Emma Doyle",
            "Dennis Hart (my mobile champion <3)",
            "Grace \"Bitsy\" Lowe Porter (unconditional support!)",
            "Ray Porter",
            "Trevor Bright",
            "Nora Brooks",
            "Daria Volkova",
            "Gavin Shaw (advice, motivation)",
            "Edwin Tsao (advice)",
            "Zorro (keeping me sane and supplying love <3)"
        });

        AddCreditSection("Special Thanks (Places and Things)", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Amazon Popup Loft",
            "Babycastles",
            "chocolate",
            "Different Games Conference",
            "Indie MEGABOOTH",
            "IndieCade",
            "Microsoft",
            "Novy Unlimited",
            "PAX",
            "Playcrafting",
            "PlayWell",
            "PRACTICE",
            "Sony",
            "Steam",
            "GDC Conference Associates <3"
        });

        AddCreditSection("Tools", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 2, new String[]
        {
            "Audacity",
            "Buffer",
            "Cubase",
            "Evernote",
            "GitHub",
            "Google Docs",
            "Lightworks",
            "MailChimp",
            "Photoshop",
            "Unity",
            "Vectrosity",
            "Workflowy"
        });

        AddCreditSection("The Most Special Thanks", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 1, new String[]
        {
            "Walter Zalriro, Sr. and Dr. Helen Lowe",
            "(aka Mom and Dad)",
            String.Empty,
            "Thank you for giving me my dreams,",
            "and thank you for making them possible.",
            String.Empty,
            "I love you \"more than more.\""
        });

        AddCreditSection("You", CreditsDisplay.HEADER_FONT_SIZE_LARGE, HEADER_GAP_Y_LARGE, 1, new String[]
        {
            "You! (for supporting an indie dev!\nand being probably really cool!)"
        });

        // Adds an extra 100 units of space before the closing line.
        height += 100f;

        AddCreditSection("If you meet someone on this list,", CreditsDisplay.HEADER_FONT_SIZE_SMALL, HEADER_GAP_Y_LARGE, 1, new String[]
        {
            "please give them a high five (including yourself)."
        });

		// Positioning happens after layout; since every text is a child, this moves them all
		// together.
		transform.localPosition = new Vector3(-280f, 500f, 0f);		

		if ( PlatformManager.IsPlatformMobile() )
		{
			// On mobile the block shifts right by 70 and scales to 0.72, which shrinks text size
			// and spacing alike.
			transform.localPosition += new Vector3(70f, 0, 0);
			transform.localScale = Vector3.one * 0.72f;
		}
    }

    /// <summary>
    /// Moves the cursor down by the header gap, places the header, then moves past the header (its
    /// font size plus 12) before the names. For example, a large section starting at height 0 puts
    /// its header at y = -82 and its first name row at y = -140.
    /// </summary>
    private void AddCreditSection(string headerName, int headerFontSize, float headerGapY, int numCols, params string[] names)
    {
        height += headerGapY;

        TextMesh headerText = AddText(headerName, 0f, -height, headerFontSize, this.headerColor);
        this.headerTexts.Add(headerText);

        height += headerFontSize + NAME_GAP_Y;

        for (int i = 0; i < names.Length; i++)
        {
            AddName(names[i], numCols, i, names.Length);
        }
    }

    /// <summary>
    /// Lays out a single-column row, which advances height by 40.
    /// </summary>
    private void AddName(string name)
    {
        AddName(name, 1, 0, 1);
    }

    private void AddName(string name, int numCols, int nameIndex, int numNamesInThisSection)
    {
        // col1 is this name's column; col2 is the next name's column, which is 0 when this name
        // ends a row.
        int col1 = nameIndex % numCols;
        int col2 = (nameIndex + 1) % numCols;

        // A name such as "Name (note)" splits at the first "(" into "Name " and "(note)"; without
        // a "(" the whole string is the name.
        int parentheticalIndex = name.IndexOf("(");

        string nameToDisplay = name;
        string extraNoteToDisplay = String.Empty;

        if ( parentheticalIndex >= 0 )
        {
            nameToDisplay = name.Substring(0, parentheticalIndex);
            extraNoteToDisplay = name.Substring(parentheticalIndex);
        }


        // Columns are 300 units apart, starting 50 units in from the header's left edge.
        float posX = NAMES_OFFSET_X + col1 * 300;
        float posY = -height;
        TextMesh nameText = AddText(nameToDisplay, posX, posY, NAME_FONT_SIZE, this.nameColor);
        this.nameTexts.Add(nameText);

        if (extraNoteToDisplay != null && extraNoteToDisplay != String.Empty)
        {
            // The note starts after the name's rendered world-space width times 20, so its
            // position depends on how wide the name text actually renders.
            float posNoteX = posX + nameText.GetComponent<Renderer>().bounds.size.x * 20f;
            TextMesh nameTextNote = AddText(extraNoteToDisplay, posNoteX, posY, NAME_FONT_SIZE, this.nameNoteColor);
        }

        // The cursor moves down 40 only after a row's last column or the section's last name. With
        // 2 columns and 3 names, it advances after index 1 and index 2, giving 2 rows and 80
        // units.
        if (col2 == 0 || nameIndex == numNamesInThisSection - 1)
        {
            height += 40f;
        }
    }

    /// <summary>
    /// Creates a left-aligned text from the prefab, names its GameObject after the text, and sets
    /// its color, font size and a local scale of 10.
    /// </summary>
    private TextMesh AddText(string textString, float x, float y, int fontSize, Color textColor)
    {
        TextMesh textMesh = Instantiate(this.textPrefabGO).GetComponent<TextMesh>();
        textMesh.gameObject.name = textString;
        textMesh.alignment = TextAlignment.Left;
        // Parenting comes before the position is set, so x and y are in this display's local
        // space.
        textMesh.transform.SetParent(transform);
        textMesh.transform.localPosition = new Vector3(x, y, 0f);
        textMesh.transform.localScale = Vector3.one * 10f;
        textMesh.color = textColor;
        textMesh.text = textString;
        textMesh.fontSize = fontSize;
        return textMesh;
    }
}
