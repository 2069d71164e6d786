#define _DEBUG // if undefined, then we will not use these runtime assertions

using UnityEngine;
using System;
using System.Text;

public class HintTextUnit
{
	public HintTextUnit    (Transform textPrefab, float textScale, int unitIndex, FontHeights f)
	{
		UnitIndex = unitIndex;

		Tx   = UnityEngine.Object.Instantiate(textPrefab) as Transform;
		Text = Tx.GetComponent<TextMesh>();

		Text.anchor        = TextAnchor.LowerLeft;
		TextRenderer	   = Text.renderer;
		TextMat			   = TextRenderer.material;

		FontH = f;
		mWhitespaceWidth = f.Whitespace(textScale);
		Tx.localScale	 = new Vector3(textScale, textScale, textScale);
	}

	// ----------------------------------------
	// Data members
	public int UnitIndex;
	public int StartWordIndex;
	public int EndWordIndex;  // Index is one past the end, as in the C++ STL.
	public int WordCount { get { return EndWordIndex - StartWordIndex; } }
	public int HintWordCount;
	public int IconCount;
	public bool ContainsHintWords { get { return (HintWordCount > 0); } }
	public TextMesh Text;
	public Transform Tx;

	// ----------------------------------------
	// Width and heights
	//
	// Retrieve the minimum bounding box for this unit of text: its width and its height are relative to the default
	// scale
	public float Width
	{ 
		get 
		{ 
			if (mUnitSetup)
				return mUnitWidth;
			return StringWidthIncludingTail(Text.text);
		}
	}
	// The renderer has a bounding box that's pretty good, but it still ignores whitespace at the end of the final line
	protected float StringWidthIncludingTail(string str)
	{
		float 	width 	= TextRenderer.bounds.size.x;

		// Only trailing spaces are counted, because the renderer bounds skip them. A string of
		// spaces only gets all of its spaces added to the bounds width.
		for (int i = str.Length - 1; i >= 0; i--)
		{
			if (str[i] != ' ')
				break;

			width += mWhitespaceWidth;
		}
		return width;
	}
	
	
	public float Height 
	{ 
		get 
		{ 
			if (mLineCount <= 0)
				return 0;
			if (mLineCount == 1)
				return mCharHeight;
			// Every line but the last takes a full line height; the last takes only the character
			// height. For example, 3 lines, full height 1.2 and character height 0.8 give 3.2.
			return (mLineCount - 1) * mFullHeight + mCharHeight;
		} 
	}
	public int LineCount { get { return mLineCount; } }
	public float AscenderHeight { get { return mAscenderHeight; } }
	
	
	// ----------------------------------------
	// Alpha (derived from mTextMesh)
	public float Alpha 
	{ 
		get 
		{ 
			return TextMat.color.a; 
		} 
		set 
		{ 
			Color c = TextMat.color; 
			c.a = value; 
			TextMat.color = c;
		} 
	}
	
	public float TextScale
	{
		get { return Tx.localScale.x; }
		set { Tx.localScale = new Vector3(value, value, value); }
	}


	// ----------------------------------------
	// Measurements
	protected bool mUnitSetup  = false;
	protected float mUnitWidth;
	protected int 	mLineCount = 0;
	protected int 	mCurLines  = 0;
	// The top of this unit, which all lines are placed against:
	protected float mUnitTop;


	// ----------------------------------------
	// Display Text
	// Pack text, optionally placing up and detecting above the widget's point of origin, or down under the origin
	public int PackLine					(string text, float maxWidth, Transform lineParent, System.Text.StringBuilder sb, bool includeEllipses = false)
	{
		return PackLine(AnalyzeHintText.GeneratePresentationWords(text), maxWidth, lineParent, 0, string.Empty, sb, includeEllipses);
	}
	public int PackLine					(DisplayableWord[] words, float maxWidth, Transform lineParent, int startWord, string magnetSpacing, StringBuilder sb, bool includeEllipses = false)
	{
		mUnitSetup     			= false;
		mLineCount 				= 0;
		int curIndex	   		= startWord;
		HintWordCount			= 0;
		IconCount				= 0;
		Text.text 				= string.Empty;
		sb.Length 				= 0;

		StartWordIndex = curIndex;
		SetupNextLine(words, maxWidth, lineParent, ref curIndex, magnetSpacing, sb, includeEllipses);

		EndWordIndex	 = curIndex;
		Tx.parent		 = lineParent;
		mUnitWidth		 = Width;
		mUnitSetup		 = true;
		mTextLine		 = Text.text;
		// A single-line pack always reports exactly one line, even when no words were placed.
		mLineCount		 = 1;
		mCurLines		 = mLineCount;

		return curIndex;
	}


	// We always place single-line items above their origin, with the mUnitTop referring to the top of the hint:
	public float UnitTop
	{
		get { return mUnitTop; }
		set { mUnitTop = value; }
	}

	protected void PlaceText()
	{
		// Position the text downwards, with alignment against the top
		float textTop	 = mUnitTop - mCharHeight - Mathf.Max(mCurLines - 1, 0) * mFullHeight;

		Vector3 pos;
		if (TopSpace == Space.World)
		{
			pos   = Tx.position;
			pos.z = textTop;
			Tx.position = pos;
		}
		else
		{
			pos   = Tx.localPosition;
			pos.z = textTop;
			Tx.localPosition = pos;
		}
	}
	
	
	
	// After calling PackLine, we can then Place the line:
	// ----------------------------------------
	// Place the text (having already packed it into [0, maxWidth])
	// top and left refer to the drawn extent of the line (disregarding ascenders and descenders)
	public void PlaceLineFromTop		(DisplayableWord[] words, float textScale, float lineLeft, float top)
	{
		float 	vacantAbove		= FontH.VacantSpaceAbove (textScale);
		float 	fullHeight		= FontH.FullHeight * textScale;
		float 	left			= lineLeft;
		float 	textDepth		= PlayAreaConstants.PlainTextDepth;

		mAscenderHeight		= FontH.Ascender * FontH.FullHeight * textScale; // For the beginning of the next line to use
		mCharHeight			= FontH.CharacterHeight(textScale);
		mFullHeight			= FontH.FullHeight * textScale;

		// The textMesh is anchored against its baseline:
		float textBaselineOffset = FontH.XHeight(textScale);
		float textTop 			= top - textBaselineOffset;
		// mLineCount is 1 after PackLine, so the shift moves the baseline-anchored mesh down one
		// full line height from the top, corrected by the empty space above the glyphs.
		float textVerticalShift = vacantAbove - mLineCount * fullHeight;	// Represents the entire vertical movement of the text unit

		float textBottom 		= top + textVerticalShift;

		Tx.localPosition = new Vector3(left, textDepth, textBottom);

		// We use UnitTop for laying out the next line, which is vertical and dependent:
		if (TopSpace == Space.World)
		{
			// mUnitTop is recovered in the same space that PlaceText writes to. Because of this,
			// PlaceText must use the same TopSpace that was in effect here.
			mUnitTop 		= Tx.position.z - textVerticalShift;
		}
		else
		{
			mUnitTop		= Tx.localPosition.z - textVerticalShift;
		}


		// Step through and place our guys where they need to be:
		for (int i = StartWordIndex; i < EndWordIndex; i++)
		{
			if (words[i].isPhraseWord)
			{
				HintWord hintWord = words[i] as HintWord;
				Magnet   mag	  = hintWord.AssociatedMagnet;

				HintTextMagnet hMag 	= mag.GetComponent < HintTextMagnet > ();

				// Magnet is not confused here; is placed in the number of lines, as if this were
				// multiline text
				float magTop			= (hMag.Magnet.magnetColorRatio - 0.5f) * hMag.Magnet.magnetHeight;
				// Rely on the appearance of the text (depends on the -character- not the font):
				float magnetVertical    = textTop - magTop - fullHeight * hMag.LineIndex;

				Vector3 magPos 			= new Vector3
				(
					left + hMag.LineOffset,
					PlayAreaConstants.instance.MagnetDepth * 0.5f,
					magnetVertical
				);

				hMag.SetInterfacePos(magPos);
				hMag.transform.localPosition = magPos;

				hMag.DisableElement();
			}
			else if (words[i].isIconWord)
			{
				IconWord iconWord = words[i] as IconWord;

				// The icon sits between baseline and median according to PlacementInterpolant: 0
				// gives the baseline and 1 gives the median, in font units scaled to world.
				float iconVert	= textTop + Mathf.Lerp(FontH.Baseline, FontH.Median, iconWord.PlacementInterpolant) * FontH.FullHeight * textScale  - fullHeight * iconWord.LineIndex;

				float iconDepth	= PlayAreaConstants.PlainTextDepth;
				Vector3 iconPos	= new Vector3(left + iconWord.LineOffset, iconDepth, iconVert);

				Transform iconTx	= iconWord.Tx;
				iconTx.localPosition = iconPos;
				iconTx.localScale	 = new Vector3(iconWord.Scale, iconWord.Scale, iconWord.Scale);
			}
		}
	}

	public void PlaceLineFromBottom		(DisplayableWord[] words, float textScale, float lineLeft, float bottom)
	{
		float top	= bottom + FontH.XHeight(textScale);

		// For multi-line units the top is raised by one full height per extra line, so the last
		// line's baseline lands on the bottom given.
		if (mLineCount > 1)
			top += FontH.FullHeight * textScale * (mLineCount - 1);

		PlaceLineFromTop(words, textScale, lineLeft, top);
	}



	// The text is by -default- complete, but still must be placed in order to adopt the transforms:
	public int PackMultiline				(	DisplayableWord[] words, float maxWidth, Transform lineParent, int startWord,
												string magnetSpacing, StringBuilder sb, int maxLines	)
	{
		mUnitSetup     			= false;
		mLineCount 				= 0;
		int curIndex	   		= startWord;
		HintWordCount			= 0;
		IconCount				= 0;
		int wordsLength			= words == null ? 0 : words.Length;

		// Construct this entire box's text at once:
		StringBuilder 			unitSB  = new StringBuilder(6 + wordsLength * 2);

		StartWordIndex 			= curIndex;
		Text.text 				= string.Empty;
		sb.Length 				= 0;

		if (words == null)
		{
			Debug.LogError("Cannot pack line with NULL words");
			return 0;
		}

		// With no words the unit is still marked set up, with zero width and zero lines, so Width
		// and Height give 0 and layout can continue.
		if (words.Length == 0)
		{
			EndWordIndex		= 0;
			Text.text 			= string.Empty;
			mCurLines			= mLineCount;
			Tx.parent			= lineParent;
			mUnitWidth 			= 0.0f;
			mUnitSetup			= true;
			mTextLine 			= Text.text;
			return 0;
		}

		float	longestLineWidth	= 0.0f;

		while (mLineCount < maxLines)
		{
			// If our next line is the last line in a multi-line box, we want to indicate its overflow with ellipses:
			bool includeLastLineEllipses	= mLineCount + 1 >= maxLines;
			SetupNextLine(words, maxWidth, lineParent, ref curIndex, magnetSpacing, sb, includeLastLineEllipses);

			float unitWidthIncludingTail = StringWidthIncludingTail(Text.text);

			// Icon widths must still fit in maxWidth, as SetupNextLine checks that icon + space is less than maxWidth, so we only need
			// to include the rest of the whitespace in this width check:
			if (words[curIndex - 1].isIconWord)
				unitWidthIncludingTail += mWhitespaceWidth * 0.5f;

			longestLineWidth = Mathf.Max(longestLineWidth, unitWidthIncludingTail);

			unitSB.Append(Text.text);

			// When no words remain after this line, no newline is appended and the loop ends.
			bool noWordsLeft	   = curIndex >= wordsLength;
			// If we've run out of words, don't put a \n at the end of the string anyway; if we've overrun the maxLines, don't put one in, either
			if (!includeLastLineEllipses && !noWordsLeft)
			{
				Text.text 	= string.Empty;
				sb.Length   = 0;
				unitSB.Append("\n");
			}
			mLineCount    = mLineCount + 1;

			// At the end of every loop, if no other words remain, break:
			if (noWordsLeft)
				break;
		}

		EndWordIndex	 = curIndex;
		Text.text		 = unitSB.ToString();
		mCurLines		 = mLineCount;
		Tx.parent 		 = lineParent;

		// The width is the wider of the renderer bounds for the joined text and the widest
		// measured line. The bounds ignore trailing spaces on every line except the last.
		mUnitWidth		 = Mathf.Max(Width, longestLineWidth);
		mUnitSetup		 = true;
		mTextLine		 = Text.text;

		return curIndex;
	}


	// Space strings, useful for placing space between elements on the wall as a unit:
	// Could compute or measure instead:
	protected string GetSpaces(int nSpaces)
	{
		switch (nSpaces)
		{
			case 0:		return string.Empty;
			case 1:		return @" ";
			case 2:		return @"  ";
			case 3:		return @"   ";
			case 4:		return @"    ";
			case 5:		return @"     ";
			case 6:		return @"      ";
			case 7:		return @"       ";
			case 8:		return @"        ";
			case 9:		return @"         ";
			case 10:	return @"          ";
			case 11:	return @"           ";
			case 12:	return @"            ";
			default:
				Debug.LogError(@"Cannot get " + nSpaces);
				return string.Empty;
		}
	}


	// Returns new curIndex, which is the first word on the next line, if one fits:
	public void SetupNextLine			(DisplayableWord[] words, float maxWidth, Transform lineParent, ref int curIndex,
									string magnetSpacing, StringBuilder sb, bool includeEllipses)
	{
		int 		wordsLength	= words.Length;
		if (includeEllipses)
			maxWidth -= mWhitespaceWidth * 2;

		// Good to setup the next line, but do not try to set it yet:
		if (curIndex >= words.Length)  return;  // Ugly bail-out conditional
		int 		lineStartIndex	= curIndex;

		// Be sure to place one word, even if it overflows:
		float 		curWidth	= 0.0f;

		// Always add the first word-token to the front of the string builder, even if it overflows
		if (!words[curIndex].isNewline)
		{
			curWidth = AddNextWord(words[curIndex], magnetSpacing, sb, maxWidth, true, mLineCount);
			curIndex ++;
		}
		else
		{
			curIndex ++;
		}

		// See if the next word fits into the string:
		while (curWidth < maxWidth && curIndex < wordsLength)
		{
			if (words[curIndex].isNewline)
			{
				curIndex ++;
				break;
			}

			DisplayableWord curWord = words[curIndex];
			curWidth = AddNextWord(curWord, magnetSpacing, sb, maxWidth, false, mLineCount);

			curIndex ++;
		}

		// If the token doesn't fit, do not include it, unless we must include it because it must be alone:
		if (curIndex - lineStartIndex > 1 && curWidth >= maxWidth) 
		{
			curIndex --;
			Text.text = sb.ToString();
		}

		if (includeEllipses && curIndex != wordsLength && Text.text.Length > 0)
		{
			char lastChar		= Text.text[Text.text.Length - 1];
			bool addEllipses	= true;
			bool lastCharExisted= false;

			// Text that already ends in a sentence terminator gets no ellipsis. Other punctuation
			// such as a comma is replaced by "..." rather than followed by it.
			if (lastChar == '!' || lastChar == '?' || lastChar == '.')
				addEllipses		= false;
			else if (char.IsPunctuation(lastChar))
				lastCharExisted = true;


			if (addEllipses)
			{
				if (lastCharExisted)
				{
					// We just replace the last character with ... if the last char is punctuation:
					// Yes, it's very ugly to create a whole new string this way!
					Text.text			= Text.text.Substring(0, Text.text.Length - 1) + @"...";
				}
				else
				{
					// Otherwise, we append an ellipsis:
					Text.text += @"...";
				}
			}
		}
	}




	protected string HintString(HintTextMagnet mag, string magnetSpacing, bool firstWord)
	{
		HintWord hintWord = mag.OwnerWord;

		if (firstWord)
		{
			return string.Format("{0}{1}{2}", hintWord.LeadPunctuation, magnetSpacing, hintWord.TrailPunctuation);
		}
		return string.Format(" {0}{1}{2}", hintWord.LeadPunctuation, magnetSpacing, hintWord.TrailPunctuation);
	}


	// Appends one more "word" (which has a leading space) to this unit, placing it to the right of the previous one:
	// curWidth indicates the width of the current active string, which may be set to curWidth (to keep the width under some
	// maximum) or just the StringWidthIncludingTail(str) of the current string, appended with maxWord once it will fit
	protected float AddNextWord(DisplayableWord curWord, string magnetSpacing, StringBuilder sb, float maxWidth, 
											bool firstWord, int lineIndex)
	{
		// Must return the new line's width, to see if another will fit:
		float	curWidth	= 0.0f;

		bool		phraseWord   = curWord.isPhraseWord;
		bool		isIconWord	 = curWord.isIconWord;
		string 		appendString;
		if (phraseWord)
		{
			HintWord 		hintWord 	= curWord as HintWord;
			Magnet   		mag		 	= hintWord.AssociatedMagnet;

			// Determine the length of the word we're proposing to append, and see if it fits in the box width
			HintTextMagnet  childMag	= mag.GetComponent < HintTextMagnet > ();

			// Width is measured before the lead punctuation and space are appended, so the fit
			// test ignores them. The magnet width alone stands in for the word.
			float 			curWordWidth = Width;
			float 			addedWidth   = curWordWidth + childMag.magnetWidth;

			// If it does not fit, simply break out of the loop, and this value will be returned:
			if (addedWidth > maxWidth)
				return curWordWidth + childMag.magnetWidth;

			// It fits, so append it:
			string leadPunct 	 = firstWord ? hintWord.LeadPunctuation : " " + hintWord.LeadPunctuation;
			// The gap is sized to this word's own magnet, as magnets differ in width.
			string hintContent 	 = HintTextBox.GenerateSpacingForLength(childMag.magnetWidth, FontH, TextScale, new StringBuilder()) + hintWord.TrailPunctuation;
			appendString		 = leadPunct + hintContent;
			Text.text 			+= leadPunct;

			// Offset the placement of the magnet by a space:
			float 			magOffset  	= Width + childMag.magnetWidth * 0.5f;

			Text.text 			+= hintContent;
			childMag.LineOffset  = magOffset;
			childMag.LineIndex	 = lineIndex;
			childMag.Line		 = this;
			childMag.TextUnitIndex	= UnitIndex;

			HintWordCount ++;
		}
		else if (isIconWord)
		{
			IconWord		iconWord 	= curWord as IconWord;

			// Determine the length of the icon, together with the trailing space we propose to append, and see if it fits in the box width
			float 			curWordWidth = Width;
			// The check allows 1.5 whitespace widths of padding around the icon. PackMultiline
			// adds the remaining 0.5 when the icon ends a line.
			float 			addedWidth   = curWordWidth + iconWord.Width + (mWhitespaceWidth * 1.5f);
			if (addedWidth >= maxWidth)
				return addedWidth;

			float 			iconOffset = Width + iconWord.Width * 0.5f + mWhitespaceWidth;

			// Need a whitespace-based padding between words, so space is prefixed to every icon:
			int 			numSpaces  = 1 + iconWord.Spaces(FontH, TextScale);
			string			spaceStr   = GetSpaces(numSpaces);

			appendString = spaceStr;
			Text.text 	+= spaceStr;

			iconWord.LineOffset		= iconOffset;
			iconWord.LineIndex	 	= lineIndex;
			iconWord.Line			= this;
			iconWord.TextUnitIndex	= UnitIndex;

			IconCount ++;
		}
		else
		{
			if (firstWord)
				appendString = curWord.VisibleText;
			else
				appendString = string.Format(" {0}", curWord.VisibleText);

			Text.text  += appendString;
		}

		// Always append to the string builder in case we choose to set the width to 
		curWidth 	= Width;

		// Width is read again after appending, and sb keeps only text that fits. SetupNextLine
		// relies on this to roll back an overflowing word.
		if (curWidth <= maxWidth)
			sb.Append(appendString);

		return curWidth;
	}


	protected string 		mTextLine;


	// ------------------------------------------------
	// Typewriter effects, per VUHintGlue interface
	public string CompleteText { get { return mTextLine; } }
	public bool AllowTyping = true;
	public bool AllowFade = true;


	// ----------------------------------------
	// Display Text
	public void BeginTyping(int charactersPerSecond)
	{
		if (!AllowTyping)
			return;

		CharactersPerSecond	= charactersPerSecond;
		mTypingElapsed 	= 0.0f;
		mCurLines  		= 1;
		Text.text		= string.Empty;
		Alpha   		= 1.0f;

		PlaceText();
	}

	public bool isTyping { get { return mTypingElapsed >= 0.0f; } }
	public float TimeToType
	{
		get
		{
			if (string.IsNullOrEmpty(mTextLine))  return 0.0f;
			// Typing time grows with the character count, newlines included. For example, 60
			// characters at 30 per second take 2 seconds.
			return  (float) mTextLine.Length / CharactersPerSecond;
		}
	}

	protected int CharactersPerSecond;
	protected float mTypingElapsed = 0;

	// After some amount of time, try adding another character.  Update the number of active lines and the
	// text's placement as well.  If not all lines can be displayed, return elapsed overflow
	public float UpdateTyping(float dt)
	{
		if (mTypingElapsed < 0 || AllowTyping == false)
			return 0.0f;

		mTypingElapsed += dt;

		int		targetChar	   = (int) (mTypingElapsed * CharactersPerSecond);
		// The final step shows the whole text, places every line and returns the time left over,
		// so the caller can pass it on to the next unit.
		if (targetChar >= mTextLine.Length)
		{
			Text.text 			= mTextLine;
			float overflow		= mTypingElapsed - TimeToType;

			mCurLines			= mLineCount;
			PlaceText();

			// -1 marks typing as finished; isTyping checks for a value of 0 or more.
			mTypingElapsed		= -1.0f;

			return overflow;
		}

		// Count the number of new lines that must be manifested, and, if they fit, add them through
		// setting the number of manifested line, 
		int		priorCharsShown	   = Text.text.Length;
		// Only newlines uncovered since the last update are counted, so mCurLines grows step by
		// step and PlaceText runs only when a line appears.
		int		newLinesFound	   = StringUtils.CountCharacterOccurences(mTextLine, '\n', priorCharsShown, targetChar);

		mCurLines 	  	  		  += newLinesFound;
		Text.text			   		= mTextLine.Substring(0, targetChar);

		if (newLinesFound > 0)
		{
			PlaceText();
			Asserts.Assert(mCurLines <= mLineCount);
		}

		// Target characters don't overflow, because we can add at least one more character...
		return -1.0f;
	}

	// Leaves AllowTyping alone
	public void CompleteTyping(bool setText)
	{
		mTypingElapsed = -1.0f;
		if (setText && AllowTyping)
		{
			Text.text = mTextLine;
			mCurLines = mLineCount;
			PlaceText();
		}
	}

	// Declares wehtehr tyopewriter effects will occur when the text, if not empty, is reset
	public void ClearText(bool allowTyping)
	{
		Text.text		= string.Empty;
		AllowTyping		= allowTyping;
		mCurLines  		= 1;
		PlaceText();
	}

	// We can begin the deletion this way:
	public void BeginDeleting(int charactersPerSecond)
	{
		if (AllowTyping == false)
			return;

		// Deleting starts from the current visible fraction, so deleting a half-typed line takes
		// half of TimeToType.
		float	 multiple    		= (float) Text.text.Length / (float)(mTextLine.Length);
		CharactersPerSecond			= charactersPerSecond;
		mTypingElapsed	    		= multiple * TimeToType;
		Alpha						= 1.0f;
	}
	// And update it this way:
	public float UpdateDeleting(float dt)
	{
		if (mTypingElapsed < 0.0f || AllowTyping == false)
			return 0.0f;

		mTypingElapsed -= dt;

		int		targetChar	   = (int) (mTypingElapsed * CharactersPerSecond);
		if (targetChar <= 0)
		{
			Text.text 			= string.Empty;
			float overflow		= Mathf.Abs(mTypingElapsed);

			mCurLines = 1;
			PlaceText();
			mTypingElapsed		= -1.0f;

			return overflow;
		}

		int		priorCharsShown	   = Text.text.Length;
		int		linesToRemove	   = StringUtils.CountCharacterOccurences(mTextLine, '\n', targetChar, priorCharsShown);
		// The line count never drops below 1, because PlaceText always places at least the first
		// line.
		mCurLines 	  	  		   = Mathf.Max(mCurLines - linesToRemove, 1);
		Text.text			   		= mTextLine.Substring(0, targetChar);

		if (linesToRemove > 0)
			PlaceText();

		return -1.0f;
	}



	// -------------------------------------------------
	// Creating drawn BG boxes and computed placement:
	
	// The first two give us a plain-x, plain-y decision about whether to wrap the HintWidget or not:
	public static float DefaultBorder { get { return PlayAreaConstants.ShToWorld(1.5f); } }


	public Transform CreateBackgroundBox(Transform parent,  float borderSh = -1, float minWidth = -1, float minHeight = -1)
	{
		if (Text == null)
			return null;

		Bounds 	bounds	= BoxBounds(borderSh, minWidth, minHeight);

		Transform bg	= UnityEngine.Object.Instantiate(MagnetMaker.FridgeHint.BarPrefab) as Transform;
		bg.parent		= parent;
		bg.position		= bounds.center;
		bg.localScale	= bounds.size;

		return bg;
	}
	

	public Bounds BoxBounds(float borderSh = -1, float minWidth = -1, float minHeight = -1)
	{
		if (Text == null)
			return new Bounds();

		Transform		t		 = Text.transform;
		Vector3 		pos		 = t.position;

		float			scale 	 = t.localScale.x;		// text is scaled uniformly everywhere
		float 			topZ	 = 0.0f;
		float 			xPos	 = 0.0f;



		switch (Text.anchor)
		{
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				xPos 		= pos.x - Width * 0.5f;
				break;

			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				xPos 		= pos.x;
				break;

			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				xPos 		= pos.x - Width;
				break;
		}



		switch (Text.anchor)
		{
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerRight:
				topZ		= pos.z + Height;
				break;

			case TextAnchor.UpperCenter:
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperRight:
				topZ		= pos.z - FontH.VacantSpaceAbove(scale);
				break;

			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleRight:
				float 	withPadding = Height + FontH.VacantSpaceAbove(scale) + FontH.VacantSpaceBelow(scale);
				// The text is centred on pos.z with vacant space above and below counted in, then
				// moved down to the drawn top.
				topZ		= pos.z + withPadding * 0.5f - FontH.VacantSpaceAbove(scale);
				break;
		}

		float 			border		= borderSh < 0 ? DefaultBorder : PlayAreaConstants.ShToWorld(borderSh);

		// Get bounding box of line:
		xPos 			-= border * 0.5f;
		topZ			+= border * 0.5f;

		float			height	  = Height;
		float			width	  = Width + border;

		if (minWidth > 0)
			width 	  = Mathf.Max(width, minWidth);

		if (minHeight > 0)
			height	  = Mathf.Max(height, minHeight);

		// Subtract space below the baseline on the last line, if it exists:
		if (mLineCount < 2)
		{
			if (!StringUtils.ContainsDescendingCharacter(Text.text))
				height			-= (FontH.Baseline - FontH.Descender) * scale;
		}
		else if (!StringUtils.ContainsDescendingCharacter(Text.text.Substring(Text.text.LastIndexOf('\n'))))
		{
			height			-= (FontH.Baseline - FontH.Descender) * scale;
		}

		height			+= border;
		float			depth		= PlayAreaConstants.instance.MagnetDepth;

		Bounds 			b = new Bounds();
		b.center		= new Vector3(xPos + width * 0.5f, depth * 0.5f,
										topZ - height * 0.5f);
		b.size			= new Vector3(width, depth, height);
		return b;
	}

	protected float mCharHeight;
	protected float mFullHeight;
	protected float mAscenderHeight;
	public FontHeights FontH;
	public Space	  TopSpace;
	protected float mWhitespaceWidth;

	protected Renderer	TextRenderer;
	protected Material	TextMat;
}
