/*
 * Draws an immediate-mode console each frame. The top half of the screen shows a scrollable
 * message log. A 20-pixel text field sits just below it, and a suggestion panel fills half of the
 * space that remains. DisplayGUI moves the shared static rectangle s_position before each section,
 * and each helper draws into whatever rectangle was set last, so the order output, text field,
 * suggestions must be kept. The text field's current contents are returned to the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace Simple
{
	class ConsoleGUI
	{
		/// <summary>
		/// A single GUIContent reused to measure the width of every label in DisplayOutput.
		/// </summary>
		static GUIContent textSize = new GUIContent();
		/// <summary>
		/// DisplayGUI changes this shared layout rectangle between sections. Helpers that read it
		/// are only correct after it has been set for their section.
		/// </summary>
		static Rect s_position = new Rect(0, 0, 0, 0);
		static Vector2 scrollPosition = Vector2.zero;

        public static string DisplayGUI(List<MessageObject> output)
        {
			string text = string.Empty;

			s_position.x = 0;
			s_position.y = 0;
            s_position.width = Screen.width;
            s_position.height = Screen.height / 2f;
			
			DisplayOutput(output, false);
			
			s_position.y = Screen.height / 2f;
			s_position.height = 20;
			
			text = textbox(SimpleConsole.cmdLineText, string.Empty);
			
			s_position.y = Screen.height / 2f + 20;
			// For example, on a 1080-pixel-high screen the suggestions start at y = 560 and are
			// (540 - 20) * 0.5 = 260 pixels tall.
			s_position.height = (Screen.height/2f-20)*.5f;
            
			DisplaySuggestions(false);

            return text;
        }	
		
		private static string textbox(string text, string controlName)
		{
			return textbox(text, controlName, s_position, SimpleConsole.caretPosition);
		}

        public static string textbox(string text, string controlName, Rect position, Vector2 caretPosition)
        {
			// A null or empty control name falls back to "commandLine". string.Empty.Equals(null)
			// is false, so the null case still reaches the fallback.
			if(string.Empty.Equals(controlName) || controlName == null)
			{
				controlName = "commandLine";
			}
			
			GUI.SetNextControlName(controlName);
			text = GUI.TextField(position, text);
            // Focus is requested every frame right after the field is drawn, so typing keeps going
            // to the command line.
            GUI.FocusControl(controlName);

			// The caret only moves when SimpleConsole raises updatedCaret. The TextEditor is
			// looked up for the control that holds keyboard focus, which is the field focused just
			// above.
			if (SimpleConsole.updatedCaret)
			{
                TextEditor textEditor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
                if (textEditor != null)
					textEditor.MoveCursorToPosition(caretPosition);
			}
			
			return text;
        }

        private static void DisplaySuggestions(bool reverse)
        {
            if (SimpleConsole.commandSuggestions.Count < 1)
                return;


            List<SimpleConsole.SuggestionObject> suggestions = SimpleConsole.commandSuggestions;
            if (reverse)
            {
                suggestions.Reverse();

            }

            int count = 0;
            string cmdPrefix = SimpleConsole.command;
            GUI.Box(s_position, "");
            GUILayout.BeginArea(s_position);
            GUILayout.BeginVertical();

            Color defaultColor = GUI.color;

            foreach (SimpleConsole.SuggestionObject cmdSuggestion in suggestions)
            {
                count++;
                // Only the first five suggestions are drawn; reaching the sixth ends the loop.
                if (count == 6)
                    break;

                string cmdName = cmdSuggestion.cmdName;
                string cmdDesc = cmdSuggestion.cmdDesc;

                GUILayout.BeginHorizontal();

                GUI.color = Color.green;
                // The typed prefix is drawn in green at its measured width, and the rest of the
                // name follows in the default color. The Substring calls require every suggested
                // name to be at least as long as the prefix.
                Vector2 size = GUI.skin.label.CalcSize(new GUIContent(cmdPrefix));
                GUILayout.Label(cmdSuggestion.cmdName.Substring(0, cmdPrefix.Length), GUILayout.Width(size.x));
                GUILayout.Space(-4);
                GUI.color = defaultColor;
                GUILayout.Label(cmdSuggestion.cmdName.Substring(cmdPrefix.Length, cmdName.Length-cmdPrefix.Length));

                GUILayout.EndHorizontal();
                // The negative space pulls each description up under its command name.
                GUILayout.Space(-10);
                GUILayout.Label(cmdDesc);
            }

            GUI.color = defaultColor;
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

		private static void DisplayOutput(List<MessageObject> output, bool reverse)
		{
			if(reverse)
			{
				output.Reverse();
            }

            GUI.Box(s_position, "");
		    GUILayout.BeginArea(s_position);
		    
			// Display the output
			// Kept in a static so the scroll position carries over between frames.
		    scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		    
			GUILayout.BeginVertical();
		    Color tempColor = GUI.contentColor;
			int count = 0;

			foreach(MessageObject message in output)
			{
				count++;
				
				GUILayout.BeginHorizontal();

				foreach(TextObject obj in message)
				{
					GUI.contentColor = obj.color;
					
					// Text with newlines is split, and a new horizontal row is started after each
					// piece. For example, "a\nb" draws "a", starts a new row, and draws "b"; the
					// next TextObject then continues on b's row.
					string[] multiLineSplit = obj.text.Split('\n');
					
					if(multiLineSplit.Length > 1)
					{
						for(int i = 0; i < multiLineSplit.Length; i++)
						{
							textSize.text = multiLineSplit[i];
                            
							Vector2 size = GUI.skin.label.CalcSize(textSize);
							GUILayout.Label(multiLineSplit[i], GUILayout.Width(size.x));
							
							GUILayout.EndHorizontal();
							GUILayout.Space(-10);
							
							GUILayout.BeginHorizontal();
						}
					}
					else
					{
						textSize.text = obj.text;
						Vector2 size = GUI.skin.label.CalcSize(textSize);
						GUILayout.Label(obj.text, GUILayout.Width(size.x));
					}

				}
				
				GUILayout.EndHorizontal();

			}
			
			// Restores the content color so later GUI drawing is not tinted by the last fragment's
			// color.
			GUI.contentColor = tempColor;
			
			GUILayout.EndVertical();
		    GUILayout.EndScrollView();

		    GUILayout.EndArea();
		}
	}
}
