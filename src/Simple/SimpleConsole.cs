namespace Simple {

        using UnityEngine;
        using System.Collections.Generic;
        using System.Reflection;

        /**
         * SimpleConsole Class
         * This class provides a simple console GUI setup for debugging purposes within any Unity game.
         * Additional methods can be added to extend this class or other classes can be created for your
         * own debugging needs. The console can be disabled by calling the disableOnProductionBuild function.
         */
        public class SimpleConsole : MonoBehaviour
        {

                /**
                 * Private variables and structures
                 */
                private static GameObject s_selectedObject = null;
                private static Font mFont = null;
                private static bool mOpen = false;
                private static bool mForceDisplay = false;
                private static bool mRequireSlash = false;
                private static bool mInit = false;
                private static bool mIsDisabled = false;
                private static Dictionary<string, ConsoleObject> mCommands = new Dictionary<string, ConsoleObject> ();
                private static List<MessageObject> mOutput = new List<MessageObject> (); // output in the console window
                private static List<string> mCmdHistory = new List<string> (); // command history of entered commands
                private static ulong mMinCmdSuggestionLength = 3;
                private static List<SuggestionObject> mSuggestions = new List<SuggestionObject> (); // suggested commands based on entered text
                private static string mCmdLineText = string.Empty; // the command line text to be evaluated
                private static bool mUpdatedCaret = false;
                private static Vector2 mCaretPosition = Vector2.zero;
                private Rect boxLocation; // Where the console is drawn on screen
                private Rect textBoxLocation; // where the command line is drawn on screen
                private Rect commandViewLocation; // where the command list is viewed at on screen
                private bool hasHitBackQuote; // has hit back quote
                private bool hasHitReturn; // has hit the return key
                private bool hasHitUpArrow; // has hit the up arrow key
                private bool hasHitDownArrow; // has hit the down arrow key
                private bool hasHitTab; // has hit tab key
                private bool updateCaret; // update the control caret?
                private int width; // Width of the screen
                private int height; // Height of the screen
                private Vector2 scrollPosition; // the text scroll position
                private int cmdPosition; // the command position for iterating through the history using arow keys
                private static System.Func<List<MessageObject>, string> mDisplayFunc = null; // display func to be defined by the user
                private GUIContent textSize;

                /**
                 * object.list
                 * 
                 * Lists all current alive game objects in the scene hierarchy.
                 * 
                 * @param SimpleContainer args [not used]
                 * @return string output
                 */
                private static string obj_list(SimpleContainer args)
                {
                        // FindObjectsOfType returns active objects only.
                        GameObject[] objList = FindObjectsOfType (typeof(GameObject)) as GameObject[];
                        string list = string.Empty;
                        // We don't want to list the console object
                        for (int i = 0; i < objList.Length; i++) {
                                // Objects carrying the console are left out. Each name ends with a
                                // newline, and a scene with none gives an empty string.
                                if (objList [i].GetComponent<SimpleConsole> () != null)
                                        continue;

                                list += objList [i].name + "\n";
                        }
                        return list;
                }

                /**
                 * object.select
                 * 
                 * Selects an object by its name. If no name is specified, the selected object is deselected.
                 * 
                 * @param SimpleContainer args - object name
                 * @return string output
                 */
                private static string obj_sel(SimpleContainer args)
                {
                        // Only one name is accepted.
                        if (args.size > 1)
                                return "Too many arguments";
                        // If no arguments, deselect the object
                        if (args.size == 0) {
                                // With no arguments this clears the selection.
                                if (s_selectedObject != null) {
                                        s_selectedObject = null;
                                        return "Object deselected.";
                                } else
                                        return "No object to select.";
                        }

                        SimpleObject obj = args.getAtIndex (0);
                        if (obj.hasNoType ())
                                return "No object was selected.";

                        // Numeric arguments are turned back into text, so objects whose names read
                        // as numbers can still be selected.
                        string s = string.Empty;
                        if (obj.isInt ())
                                s += obj.iData;
                        if (obj.isFloat ())
                                s += obj.fData.ToString (System.Globalization.CultureInfo.InvariantCulture);
                        if (obj.isString ())
                                s += obj.sData;

                        // GameObject.Find searches active objects by name. A failed search sets
                        // the selection to null, replacing any earlier selection.
                        s_selectedObject = GameObject.Find (s);

                        if (s_selectedObject == null)
                                return "Could not find the object: " + s;
                        else
                                return s + " has been selected.";
                }

                /**
                 * object.delete
                 * 
                 * Destroys a selected object in the scene hierarchy.
                 * 
                 * @param SimpleContainer args [Not used]
                 * @return string output
                 */
                private static string obj_del(SimpleContainer args)
                {
                        // Destroy takes effect at the end of the frame. The reference is not
                        // cleared, but Unity's == null reports true afterwards, so later object
                        // commands answer "No object selected."
                        if (s_selectedObject == null)
                                return "No object to delete.";
                        // Destroy the selected object and all information attached to it.
                        Destroy (s_selectedObject);
                        return "Object destroyed.";
                }

                /**
                 * object.position
                 * 
                 * Changes and retrieves an object's position
                 * 
                 * @param SimpleContainer args - new position values
                 * @return string output
                 */
                private static string obj_pos(SimpleContainer args)
                {
                        if (s_selectedObject == null)
                                return "No object selected.";
                        // change the position
                        if (args.size == 3) {
                                SimpleObject obj1 = args.getAtIndex (0);
                                SimpleObject obj2 = args.getAtIndex (1);
                                SimpleObject obj3 = args.getAtIndex (2);

                                // All three values must be numeric, and ints are widened to float.
                                // Any other argument count, including none, only reports the
                                // position.
                                if (obj1.isString () || obj1.hasNoType () || obj2.isString () || obj2.hasNoType () || obj3.isString () || obj3.hasNoType ())
                                        return "Could not set position";

                                float newX = 0f, newY = 0f, newZ = 0f;
                                if (obj1.isInt () || obj1.isFloat ())
                                        newX = (obj1.isInt () ? obj1.iData : obj1.fData);
                                if (obj2.isInt () || obj2.isFloat ())
                                        newY = (obj2.isInt () ? obj2.iData : obj2.fData);
                                if (obj3.isInt () || obj3.isFloat ())
                                        newZ = (obj3.isInt () ? obj3.iData : obj3.fData);

                                // Sets the world-space position.
                                s_selectedObject.transform.position = new Vector3 (newX, newY, newZ);
                                return "Position changed to: " + s_selectedObject.transform.position;
                        }
                        // otherwise, just spit out the position
                        return "" + s_selectedObject.transform.position;
                }

                /**
                 * object.rotation
                 * 
                 * Changes and retrieves and object's rotation
                 * 
                 * @param SimpleContainer args - new rotation values
                 * @return string output
                 */
                private static string obj_rot(SimpleContainer args)
                {
                        if (s_selectedObject == null)
                                return "No object selected.";

                        // Three values are Euler-angle deltas in degrees, added to the current
                        // rotation in the object's local space.
                        if (args.size == 3) {
                                SimpleObject obj1 = args.getAtIndex (0);
                                SimpleObject obj2 = args.getAtIndex (1);
                                SimpleObject obj3 = args.getAtIndex (2);

                                if (obj1.isString () || obj1.hasNoType () || obj2.isString () || obj2.hasNoType () || obj3.isString () || obj3.hasNoType ())
                                        return "Could not change rotation";

                                float rotX = (obj1.isInt () ? obj1.iData : obj1.fData);
                                float rotY = (obj2.isInt () ? obj2.iData : obj2.fData);
                                float rotZ = (obj3.isInt () ? obj3.iData : obj3.fData);

                                s_selectedObject.transform.Rotate (rotX, rotY, rotZ);
                                return "Rotated successfully";
                        }
                        // Change the rotation using quaternions
                        if (args.size == 4) {
                                // Four values are written straight into the quaternion as x, y, z,
                                // w.
                                SimpleObject obj1 = args.getAtIndex (0);
                                SimpleObject obj2 = args.getAtIndex (1);
                                SimpleObject obj3 = args.getAtIndex (2);
                                SimpleObject obj4 = args.getAtIndex (3);

                                if (obj1.isString () || obj1.hasNoType () || obj2.isString () || obj2.hasNoType () || obj3.isString () || obj3.hasNoType () || obj4.isString () || obj4.hasNoType ())
                                        return "Could not change rotation";

                                float rotX = (obj1.isInt () ? obj1.iData : obj1.fData);
                                float rotY = (obj2.isInt () ? obj2.iData : obj2.fData);
                                float rotZ = (obj3.isInt () ? obj3.iData : obj3.fData);
                                float rotW = (obj4.isInt () ? obj4.iData : obj4.fData);

                                s_selectedObject.transform.rotation = new Quaternion (rotX, rotY, rotZ, rotW);
                                return "Rotated successfully.";
                        }
                        // Any other count prints the current rotation as quaternion components,
                        // not Euler angles.
                        return s_selectedObject.transform.rotation + "";
                }

                /**
                 * object.scale
                 * 
                 * Changes and retrieves and object's scale
                 * 
                 * @param SimpleContainer args - new scale values
                 * @return string output
                 */
                private static string obj_scale(SimpleContainer args)
                {
                        if (s_selectedObject == null)
                                return "No object selected.";

                        if (args.size == 3) {
                                SimpleObject obj1 = args.getAtIndex (0);
                                SimpleObject obj2 = args.getAtIndex (1);
                                SimpleObject obj3 = args.getAtIndex (2);

                                if (obj1.hasNoType () || obj1.isString () || obj2.hasNoType () || obj2.isString () || obj3.hasNoType () || obj3.isString ())
                                        return "Could not set scale.";

                                float scaleX = (obj1.isInt () ? obj1.iData : obj1.fData);
                                float scaleY = (obj2.isInt () ? obj2.iData : obj2.fData);
                                float scaleZ = (obj3.isInt () ? obj3.iData : obj3.fData);

                                // Scale is local, relative to the parent.
                                s_selectedObject.transform.localScale = new Vector3 (scaleX, scaleY, scaleZ);
                                return "Scale changed to: " + s_selectedObject.transform.localScale;
                        }
                        return s_selectedObject.transform.localScale + "";
                }

                /**
                 * object.children
                 * 
                 * Retrieves the list of children that the object has.
                 * 
                 * @param SimpleContainer args - position values
                 * @return string output
                 */
                private static string obj_children(SimpleContainer args)
                {
                        if (s_selectedObject == null)
                                return "No object selected.";

                        string strChildren = string.Empty;
                        // Iterating a Transform yields only its direct children.
                        foreach (Transform child in s_selectedObject.transform) {
                                strChildren += child.gameObject.name + "\n";
                        }
                        return strChildren;
                }

                /**
                 * object.comps
                 * 
                 * Retrieves the list of components that the selected object has.
                 * 
                 * @param SimpleContainer args [not used]
                 * @return string output
                 */
                private static string obj_comps(SimpleContainer args)
                {
                        if (s_selectedObject == null)
                                return "No object selected.";

                        string strCmps = string.Empty;
                        // GetComponents<Component> includes the Transform.
                        Component[] comps = s_selectedObject.GetComponents<Component> ();
                        for (int i = 0; i < comps.Length; i++) {
                                strCmps += comps [i].GetType ().Name + "\n";
                        }
                        return strCmps;
                }

                /**
                 * Public Console Variables and Functions
                 */
                public static Font font {
                        get {
                                return mFont;
                        }
                }

                public static bool isOpen {
                        get {
                                return mOpen;
                        }
                }

                public static bool requireSlash {
                        get {
                                return mRequireSlash;
                        }
                }

                public static bool isDisabled {
                        get {
                                return mIsDisabled;
                        }
                }

                public static ulong minCmdLen {
                        get {
                                return mMinCmdSuggestionLength;
                        }
                }

                public static List<SuggestionObject> commandSuggestions {
                        get {
                                return mSuggestions;
                        }
                }

                public static string cmdLineText {
                        get {
                                return mCmdLineText;
                        }
                }

                public static bool updatedCaret {
                        get {
                                return mUpdatedCaret;
                        }
                }

                public static Vector2 caretPosition {
                        get {
                                return mCaretPosition;
                        }
                }

                public static string command {
                        get {
                                // The first word of the command line. An empty line gives an empty
                                // string.
                                return cmdLineText.Split (new char[] { ' ' }) [0];
                        }
                }

                /**
                 * setFont
                 * 
                 * Sets the font for the SimpleConsole GUI.
                 * 
                 * @param Font font - the new font to use
                 * @return void
                 */
                public static void setFont(Font font)
                {
                        mFont = font;
                }
                // Display the console GUI?

                public static void displayConsole(bool disp)
                {
                        mForceDisplay = disp;
                }
                // Disables the entire SimpleConsole

                public static void disableOnProductionBuild()
                {
                        // if development build is not enabled, disable the console
                        if (!Debug.isDebugBuild)
                                mIsDisabled = true;
                }
                // Sets the minimum size of a string the suggestion engine must meet to get command predictions

                public static void setMinCmdLength(ulong cmdLen)
                {
                        // With 0, even empty input matches every command, so an empty command line
                        // lists all commands as suggestions.
                        mMinCmdSuggestionLength = cmdLen;
                }

                /**
                 * hasSuggestions
                 * 
                 * Returns whether or not a command has suggestions in which a user may want to finish their text.
                 * 
                 * @param string cmd - command string to verify suggestions for.
                 * @return bool has suggestions
                 */
                public static bool hasSuggestions(string cmd)
                {
                        // A case-sensitive prefix match against registered names. Example: with
                        // minCmdLen 3, "obj" matches "object.list", while "ob" returns false
                        // before any search.
                        if (mCommands.Count == 0 || (ulong)cmd.Length < minCmdLen)
                                return false;

                        int length = cmd.Length;
                        foreach (string name in mCommands.Keys) {
                                // A name shorter than the input cannot start with it, and skipping
                                // it keeps Substring in range.
                                if (name.Length < length)
                                        continue;
                                if (name.Substring (0, length).Equals (cmd))
                                        return true;
                        }
                        return false;
                }

                /**
                 * getSuggestions
                 * 
                 * Generates suggestions based on the entered command text that is currently in the console's
                 * control line.
                 * 
                 * @param string cmd - command string to get suggestions for
                 * @return List of SuggestionObjects where each object represents a command and its description.
                 */
                public static List<SuggestionObject> getSuggestions(string cmd)
                {
                        // Clears the shared list that commandSuggestions exposes. Short input
                        // returns null only when commands exist. With no commands registered, the
                        // empty list is returned.
                        mSuggestions.Clear ();
                        if (mCommands.Count != 0 && (ulong)cmd.Length < minCmdLen)
                                return null;

                        int length = cmd.Length;
                        foreach (string name in mCommands.Keys) {
                                if (name.Length < length)
                                        continue;
                                if (name.Substring (0, length).Equals (cmd)) {
                                        SuggestionObject obj = new SuggestionObject ();
                                        obj.cmdName = name;
                                        ConsoleObject consoleObj = null;
                                        // The name came from Keys, so this lookup always finds a
                                        // value.
                                        mCommands.TryGetValue (name, out consoleObj);
                                        if (consoleObj != null)
                                                obj.cmdDesc = consoleObj.description;
                                        mSuggestions.Add (obj);
                                }
                        }
                        return mSuggestions;
                }

                /**
                 * init()
                 * 
                 * Initializes the SimpleConsole straight from code.  This object can also be prefabbed to provide itself
                 * within any scene.
                 * 
                 * @return void
                 */
                public static void init()
                {
                        // mInit stops repeat calls. The name check avoids creating a second
                        // console when an object with that name already exists.
                        if (mInit)
                                return;
                        if (GameObject.Find ("__ConsoleObject") == null) {
                                GameObject g = new GameObject ("__ConsoleObject");
                                g.AddComponent<SimpleConsole> ();
                        }
                        mInit = true;
                }

                /**
                 * displayCopyrightInfo
                 * 
                 * Inserts the default copyright information for the SimpleConsole script.
                 * 
                 * @return void
                 */
                public static void displayCopyrightInfo()
                {
                        MessageObject newMessage = new MessageObject ();
                        newMessage.AddText (copyright (null));
                        mOutput.Add (newMessage);
                }

                /**
                 * setGUI
                 * 
                 * Let's a user define the GUI function for the console.
                 * 
                 * @param System.Func<List<MessageObject>, string> func - the function to define
                 * @return void
                 */
                public static void setGUI(System.Func<List<MessageObject>, string> func)
                {
                        mDisplayFunc = func;
                }

                /**
                 * UpdateConsoleSize
                 * 
                 * Updates the size of the ocnsole based on the screen size.
                 * 
                 * @return void
                 */
                private void UpdateConsoleSize()
                {
                        if (isDisabled)
                                return;

                        // Example at 1920x1080: the output box covers y 0–540, the command line y
                        // 540–560, and the suggestion view starts at y 560 with height (540 - 20)
                        // * 0.5 = 260.
                        width = Screen.width;
                        height = Screen.height;
                        boxLocation = new Rect (0, 0, width, height / 2f);
                        textBoxLocation = new Rect (0, height / 2f, width, 20);
                        commandViewLocation = new Rect (0, height / 2f + 20, width, (height / 2f - 20) * 0.5f);
                }

                /**
                 * Print functions
                 */
                public static void print(string msg)
                {
                        print (msg, Color.white);
                }

                public static void print(string msg, Color color)
                {
                        MessageObject newMessage = new MessageObject ();
                        newMessage.AddText (msg, color);
                        print (newMessage);
                }

                public static void print(MessageObject msg)
                {
                        // Messages are dropped while disabled. Only the "clear" command empties
                        // this list.
                        if (isDisabled)
                                return;
                        mOutput.Add (msg);
                }

                /**
                 * HandleDebugLog
                 * 
                 * Handles information that may be printed to the console that is in a development build mode.
                 * 
                 * @param string logString - the message string
                 * @param string stackTrace - the stack trace string
                 * @param LogType type - the type of log whether it be a warning, exception, assert, or log type.
                 * @return void
                 */
                public void HandleDebugLog(string logString, string stackTrace, LogType type)
                {
                        if (isDisabled)
                                return;

                        MessageObject newMessage = new MessageObject ();
                        newMessage.AddText ("> ", Color.white);
                        switch (type) {
                        case LogType.Log:
                                {
                                        newMessage.AddText ("Log:\n");
                                        break;
                                }
                        case LogType.Warning:
                                {
                                        newMessage.AddText ("Warning:\n", Color.yellow);
                                        break;
                                }
                        case LogType.Assert:
                                {
                                        newMessage.AddText ("Assert:\n", Color.white);
                                        break;
                                }
                        case LogType.Exception:
                                {
                                        newMessage.AddText ("Exception:\n", Color.red);
                                        break;
                                }
                        case LogType.Error:
                                {
                                        newMessage.AddText ("Error:\n", Color.red);
                                        break;
                                }
                        default:
                                // Log types not listed above are dropped.
                                return;
                        }
                        newMessage.AddText (logString);
                        newMessage.AddText (stackTrace);
                        mOutput.Add (newMessage);
                }

                /**
                 * eval
                 * 
                 * Evaluates a command line entry by a user.
                 * 
                 * @param string cmdLine - the command line entry
                 * @return void
                 */
                public static void eval(string cmdLine)
                {
                        if (isDisabled)
                                return;

                        // Empty lines are ignored and never reach history.
                        if (cmdLine == string.Empty)
                                return;

                        // Only the bare word matches, in any case, with nothing after it. It is
                        // checked before the slash rule and the command table, so it works
                        // whatever requireSlash is set to; with requireSlash "/clear" works too.
                        if (cmdLine.ToLower ().Equals ("clear") || requireSlash && cmdLine.ToLower ().Equals ("/clear")) {
                                mOutput.Clear ();
                                mCmdHistory.Insert (0, "clear");
                                return;
                        }

                        // The line is non-empty here, so reading its first character cannot fail.
                        string cmd = string.Empty;

                        // if we're requiring a slash, check for it as the first character
                        if (requireSlash && !cmdLine.Substring (0, 1).Equals ("/")) {
                                // Lines rejected for a missing slash are not added to history.
                                MessageObject newMessage = new MessageObject ();
                                newMessage.AddText ("> ", Color.white);
                                newMessage.AddText ("Commands require a beginning slash", Color.red);
                                newMessage.AddText ("\n");
                                newMessage.AddText ("  Unrecognized command: " + cmdLine);
                                mOutput.Add (newMessage);
                                return;
                        } else
                                cmd = cmdLine.Split (new char[] { ' ' }) [0].Substring (requireSlash ? 1 : 0);

                        // Every line that passes the slash check is recorded, unknown commands
                        // included, newest first.
                        mCmdHistory.Insert (0, cmdLine);
                        // otherwise, we didn't find a match
                        if (!mCommands.ContainsKey (cmd)) {
                                // Lookup is case-sensitive, unlike the "clear" check and
                                // checkInternals.
                                MessageObject errorMessage = new MessageObject ();
                                errorMessage.AddText ("> ", Color.white);
                                errorMessage.AddText ("Unrecognized command: ", Color.red);
                                errorMessage.AddText (cmd);
                                mOutput.Add (errorMessage);
                                return;
                        }

                        // find the command
                        MessageObject cmdMessage = new MessageObject ();
                        cmdMessage.AddText ("> ", Color.white);
                        cmdMessage.AddText (cmd, Color.green);

                        // A command without a method only echoes its line. The message is added
                        // after the method returns, so an exception thrown by the method leaves no
                        // echo.
                        ConsoleObject consoleObj = null;
                        mCommands.TryGetValue (cmd, out consoleObj);
                        // Arguments are everything after the first space. Example:
                        // "object.position 1 2 3" gives cmd "object.position" (15 characters) and
                        // args "1 2 3" from index 16. A line with no space gives empty args.
                        string args = (cmdLine.IndexOf (' ') >= 0) ? cmdLine.Substring (cmdLine.IndexOf (' ') + 1) : string.Empty;
                        cmdMessage.AddText (args + "\n", Color.white);
                        // if attached to a method, invoke the method
                        if (consoleObj != null && consoleObj.method != null)
                                cmdMessage.AddText (consoleObj.method.Invoke (new SimpleContainer (args)));
                        mOutput.Add (cmdMessage);
                }

                /**
                 * RequireSlash
                 * 
                 * @param bool val - require a slash as the first character
                 * @return void
                 */
                public static void RequireSlash(bool val)
                {
                        mRequireSlash = val;
                }

                /**
                 * AddDebugCommand
                 * 
                 * This function adds debug commands to the console
                 * 
                 * @param command - command string to bind to function
                 * @param description - command description
                 * @param attachedMethod - the function to run when command is entered in the console
                 * @return bool
                 */
                public static bool AddDebugCommand(string command, string description, System.Func<SimpleContainer, string> attachedMethod)
                {
                        // The description doubles as the help text.
                        return AddDebugCommand (command, description, description, attachedMethod);
                }

                public static bool AddDebugCommand(string command, string description, string helpText, System.Func<SimpleContainer, string> attachedMethod)
                {
                        // In a non-development build this registers nothing and returns false.
                        if (!Debug.isDebugBuild)
                                return false;
                        return AddCommand (command, description, helpText, attachedMethod);
                }

                /**
                 * AddCommand
                 * 
                 * This function adds commands to the console
                 * 
                 * @param command - command string to bind to function
                 * @param description - command description
                 * @param attachedMethod - the function to run when command is entered in the console
                 * @return bool
                 */
                public static bool AddCommand(string command, string description, System.Func<SimpleContainer, string> attachedMethod)
                {
                        return AddCommand (command, description, description, attachedMethod);
                }

                public static bool AddCommand(string command, string description, string helpText, System.Func<SimpleContainer, string> attachedMethod)
                {
                        // Checks run in this order: disabled, space, duplicate, empty, internal
                        // name. Spaces are refused because eval splits the command from its
                        // arguments at the first space.
                        if (isDisabled)
                                return false;

                        if (command.Contains (" ")) {
                                Debug.LogError ("Spaces are not allowed in commands.");
                                return false;
                        }

                        //search for the exitense of an already made command
                        if (mCommands.ContainsKey (command)) {
                                Debug.LogError ("Command already exists: " + command);
                                return false;
                        }
                        // we need a unique name, can't be empty
                        if (string.Empty.Equals (command)) {
                                Debug.LogError ("Cannot have an empty command.");
                                return false;
                        }
                        if (checkInternals (command)) {
                                Debug.LogError ("Cannot overwrite internal console command: " + command);
                                return false;
                        }
                        mCommands.Add (command, new ConsoleObject (description, helpText, attachedMethod));
                        return true;
                }

                /**
                 * RemoveCommand
                 * 
                 * Removes a command from the console
                 * 
                 * @param string command - command to remove.
                 * @return bool
                 */
                public static bool RemoveCommand(string command)
                {
                        if (isDisabled)
                                return false;

                        if (string.Empty.Equals (command))
                                return false;
                        if (!mCommands.ContainsKey (command))
                                return false;
                        // Built-in commands can never be removed. Unknown or empty names return
                        // false without logging.
                        if (checkInternals (command)) {
                                Debug.LogError ("Cannot remove internal console command: " + command);
                                return false;
                        }
                        mCommands.Remove (command);
                        return true;
                }

                private static bool checkInternals(string cmd)
                {
                        // Lowercased so that any casing of a built-in name counts as internal.
                        cmd = cmd.ToLower ();
                        if (string.Empty.Equals (cmd) || cmd.Equals ("clear") || cmd.Equals ("history") || cmd.Equals ("help") || cmd.Equals ("quit") || cmd.Equals ("exit") || cmd.Equals ("object.list") || cmd.Equals ("object.select") || cmd.Equals ("object.delete") || cmd.Equals ("object.position") || cmd.Equals ("object.rotation") || cmd.Equals ("object.scale"))
                                return true;
                        else
                                return false;
                }

                /**
                 * history
                 * 
                 * Retrieves a command history by the user
                 * 
                 * @param SimpleContainer args - optional -c to clear the command history
                 * @return string
                 */
                private string history(SimpleContainer args)
                {
                        string strReturn = string.Empty;
                        int j = 0;
                        // GetRange copies the list, so reversing the copy leaves the newest-first
                        // order used by the arrow keys. The listing is oldest first, one entry per
                        // line.
                        List<string> rev = mCmdHistory.GetRange (0, mCmdHistory.Count);
                        rev.Reverse ();
                        // The current "history" line is already included, because eval records it
                        // before calling the method.
                        foreach (string h in rev) {
                                if (j++ != 0)
                                        strReturn += "\n";
                                strReturn += h;
                        }

                        string cmd = string.Empty;
                        if (args.size == 1 && args.getAtIndex (0).isString ())
                                cmd = args.getAtIndex (0).sData;

                        // With -c the listing is still built, then discarded after the history is
                        // cleared.
                        if (cmd.Equals ("-c")) {
                                mCmdHistory.Clear ();
                                strReturn = string.Empty;
                        }
                        return strReturn;
                }

                /**
                 * help
                 * 
                 * Returns help information, either a list of all the commands or a specific command.
                 * 
                 * @param SimpleContainer args - optional command to get help on
                 * @return string
                 */
                private string help(SimpleContainer args)
                {
                        // construct a list
                        List<string> cmds = new List<string> ();
                        string strReturn = string.Empty;
                        // return the list of all commands
                        if (args.size == 0) {
                                strReturn += "To get a list of commands, type: help -list\n";
                                strReturn += "To get more information on a specific command or commands, type: help [command1] [command2] ... [commandN]";
                                return strReturn;
                        }

                        // Each argument gets its own entry. Non-string arguments produce "No
                        // matching command found." "-list" appends every name in dictionary order.
                        foreach (SimpleObject s in args) {
                                if (s.isString ()) {
                                        if (s.sData.ToLower ().Equals ("-list")) {
                                                int j = 0;
                                                foreach (string name in mCommands.Keys) {
                                                        if (j++ != 0)
                                                                cmds.Add ("\n");
                                                        cmds.Add (name);
                                                }
                                                cmds.Add ("\n\n");
                                                continue;
                                        }
                                        // Lookup is case-sensitive, as in eval.
                                        if (mCommands.ContainsKey (s.sData)) {
                                                ConsoleObject consoleObj = null;
                                                mCommands.TryGetValue (s.sData, out consoleObj);
                                                if (consoleObj != null)
                                                        cmds.Add (s.sData + "\n" + consoleObj.help + "\n\n");
                                                else
                                                        cmds.Add ("Could not find command.\n\n");
                                        } else
                                                cmds.Add ("No matching command found.\n\n");
                                        continue;
                                }
                                cmds.Add ("No matching command found.\n");
                        }

                        foreach (string c in cmds) {
                                strReturn += c;
                        }
                        return strReturn;
                }

                /**
                 * cmd_quit
                 * 
                 * Quits the application. Can be used to override other quit commands or key commands that
                 * are attached within unity3d
                 * 
                 * @param SimpleContainer args - [Not used]
                 * @return string
                 */
                private string cmd_quit(SimpleContainer args)
                {
                        Application.Quit ();
                        return "";
                }

                /**
                 * consoleInfo
                 * 
                 * Provides console information such as version, author, and copyright.
                 * 
                 * @param SimpleContainer args [Not used]
                 * @return string
                 */
                private string consoleInfo(SimpleContainer args)
                {
                        string strReturn = string.Empty;
                        strReturn += version (null);
                        strReturn += "\n" + author (null);
                        strReturn += "\n" + copyright (null);
                        return strReturn;
                }

                /**
                 * version
                 * 
                 * Retrieves the SimpleConsole version
                 * 
                 * @param SimpleContainer args - [Not used]
                 * @return string
                 */
                public static string version(SimpleContainer args)
                {
                        Assembly info = Assembly.GetExecutingAssembly ();
                        // The version is read from the assembly file at Location.
                        return "SimpleConsole\nVersion: " + AssemblyName.GetAssemblyName (info.Location).Version.ToString ();
                }

                /**
                 * author
                 * 
                 * Retrieves the SimpleConsole author information
                 * 
                 * @param SimpleContainer args - [Not used]
                 * @return string
                 */
                public static string author(SimpleContainer args)
                {
                        return "Author: Jordan Vale\nContact: jordanvale.example";
                }

                /**
                 * copyright
                 * 
                 * Retrieves the SimpleConsole copyright information
                 * 
                 * @param SimpleContainer args - [Not used]
                 * @return string
                 */
                public static string copyright(SimpleContainer args)
                {
                        return "Copyright 2013 Jordan Vale";
                }

                /**
                 * resetKeys
                 * 
                 * Resets the key bool values for control hits
                 * 
                 * @return void
                 */
                private void resetKeys()
                {
                        hasHitBackQuote = hasHitReturn = hasHitTab = hasHitDownArrow = hasHitUpArrow = false;
                }

                /**
                 * Awake()
                 * 
                 * Initialization method of the script. The console object persists through
                 * all level loads.
                 */
                private void Awake()
                {
                        if (isDisabled)
                                return;

                        // A console kept from an earlier load is live already: this one goes,
                        // disabled first so its OnEnable/OnDisable leave the log callback alone.
                        if (FindObjectsOfType (typeof(SimpleConsole)).Length > 1) {
                                enabled = false;
                                Destroy (gameObject);
                                return;
                        }

                        // Keeps the console across scene loads.
                        UnityEngine.Object.DontDestroyOnLoad (this);
                }

                /**
                 * OnEnable()
                 * 
                 * Enables the callback function for the debug log if enabled
                 */
                private void OnEnable()
                {
                        if (isDisabled)
                                return;

                        // RegisterLogCallback holds a single handler, so this replaces any other
                        // registered handler.
                        if (Debug.isDebugBuild)
                                Application.RegisterLogCallback (new Application.LogCallback (HandleDebugLog));
                }

                /**
                 * OnDisable()
                 * 
                 * Disables the callback function for the debug log if enabled
                 */
                private void OnDisable()
                {
                        if (isDisabled)
                                return;

                        // Passing null removes whatever handler is registered at that moment.
                        if (Debug.isDebugBuild)
                                Application.RegisterLogCallback (null);
                }

                /**
                 * Start()
                 * 
                 * This function initializes the defaults for the console.
                 */
                private void Start()
                {
                        if (isDisabled)
                                return;
                        // set the default gui function
                        if (mDisplayFunc == null)
                                mDisplayFunc = ConsoleGUI.DisplayGUI;

                        textSize = new GUIContent ();
                        // initial size
                        UpdateConsoleSize ();
                        // Both axes start at int.MaxValue. This value is copied into
                        // scrollPosition whenever the console opens or a command runs.
                        mCaretPosition = new Vector2 (int.MaxValue, int.MaxValue);
                        mCmdLineText = string.Empty;
                        cmdPosition = -1;

                        resetKeys ();
                        updateCaret = false;

                        // The table is static: a console started before this one has added
                        // the built-ins already.
                        if (mCommands.ContainsKey ("clear"))
                                return;

                        // Built-ins go in with Dictionary.Add, which throws on a duplicate key.
                        // checkInternals keeps AddCommand from taking these names even before
                        // Start runs. "clear" has no method because eval handles it directly.
                        mCommands.Add ("clear", new ConsoleObject ("Clears the console output.", null));
                        mCommands.Add ("history", new ConsoleObject ("Retrieves the history of commands. Arguments: -c clears the history", history));
                        // The help text for "help" is what help returns with no arguments, i.e.
                        // the usage lines.
                        mCommands.Add ("help", new ConsoleObject ("Retrieves the help information.", help (new SimpleContainer (string.Empty)), help));
                        mCommands.Add ("quit", new ConsoleObject ("Quits the game.", cmd_quit));
                        mCommands.Add ("exit", new ConsoleObject ("Exits the game.", cmd_quit));
                        mCommands.Add ("object.list", new ConsoleObject ("Retrieves a list of all active GameObjects", obj_list));
                        mCommands.Add ("object.select", new ConsoleObject ("Selects a GameObject by its name. Usage: object.select [object name]", obj_sel));
                        mCommands.Add ("object.delete", new ConsoleObject ("Destroys a selected GameObject.", obj_del));
                        mCommands.Add ("object.position", new ConsoleObject ("Gets or sets the position of the selected GameObject.", obj_pos));
                        mCommands.Add ("object.rotation", new ConsoleObject ("Gets or sets the rotation of the selected GameObject.", obj_rot));
                        mCommands.Add ("object.scale", new ConsoleObject ("Gets or sets the scale of the selected GameObject.", obj_scale));
                        mCommands.Add ("object.children", new ConsoleObject ("Retrieves the children of the selected GameObject.", obj_children));
                        mCommands.Add ("object.comps", new ConsoleObject ("Retrieves the components of the selected GameObject.", obj_comps));
                        mCommands.Add ("info", new ConsoleObject ("Retrieves the console's version, author and copyright.", consoleInfo));

                        MessageObject initMsg = new MessageObject ();
                        initMsg.AddText ("To get started, type: help");
                        // Inserted at the front, so it shows above anything printed before Start,
                        // such as displayCopyrightInfo.
                        mOutput.Insert (0, initMsg);
                }

                /**
                 * Update()
                 * 
                 * Handles callbacks for screen size
                 * Handles key press input and history.
                 * 
                 * @return void
                 */
                private void Update()
                {
                        if (isDisabled)
                                return;

                        // Also set here, so a null passed to setGUI after Start falls back to the
                        // default GUI.
                        if (mDisplayFunc == null)
                                mDisplayFunc = ConsoleGUI.DisplayGUI;

                        // While mForceDisplay is set this runs every frame and keeps mOpen true,
                        // so the toggle key cannot close the console. Closing empties the command
                        // line. Opening copies mCaretPosition into scrollPosition. Only the toggle
                        // key drops the other keys, so forced open they are still handled below.
                        if (hasHitBackQuote || mForceDisplay) {
                                if (hasHitBackQuote)
                                        resetKeys ();
                                mOpen = (mForceDisplay || !mOpen);
                                if (!mOpen)
                                        mCmdLineText = string.Empty;
                                else
                                        scrollPosition = mCaretPosition;
                        }
                        if (hasHitReturn && isOpen) {
                                resetKeys ();
                                // Back to -1 (not browsing), so the next Up arrow starts at the
                                // newest entry again.
                                cmdPosition = -1;
                                // Evaluate return range
                                eval (mCmdLineText);
                                mCmdLineText = string.Empty;
                                scrollPosition = mCaretPosition;
                        }
                        // traverse backwards in command history buffer
                        if (hasHitUpArrow && mCmdHistory.Count > 0 && isOpen) {
                                resetKeys ();
                                updateCaret = true;

                                // History is newest-first because eval inserts at index 0, so Up
                                // moves to older entries and stops at the oldest. Example: with 3
                                // entries, four presses of Up give indices 0, 1, 2, 2.
                                if (++cmdPosition >= mCmdHistory.Count)
                                        cmdPosition = mCmdHistory.Count - 1;

                                // Same result as mCmdHistory[cmdPosition].
                                int j = 0;
                                foreach (string h in mCmdHistory) {
                                        if (j++ == cmdPosition) {
                                                mCmdLineText = h;
                                                break;
                                        }
                                }
                        }
                        // traverse forwards in command history buffer
                        if (hasHitDownArrow && mCmdHistory.Count > 0 && isOpen) {
                                resetKeys ();
                                updateCaret = true;

                                // Down from index 0 goes to -1, which means not browsing and
                                // empties the line.
                                if (--cmdPosition < 0) {
                                        cmdPosition = -1;
                                        mCmdLineText = string.Empty;
                                } else {
                                        int j = 0;
                                        foreach (string h in mCmdHistory) {
                                                if (j++ == cmdPosition) {
                                                        mCmdLineText = h;
                                                        break;
                                                }
                                        }
                                }
                        }
                        // Suggest a command and update the control caret
                        if (hasHitTab && isOpen && hasSuggestions (mCmdLineText)) {
                                resetKeys ();
                                List<SuggestionObject> so = getSuggestions (mCmdLineText);
                                foreach (SuggestionObject s in so) {
                                        mCmdLineText = s.cmdName;
                                        break;
                                }
                                updateCaret = true;
                        }

                        // update console size if need be
                        if (Screen.width != width || Screen.height != height)
                                UpdateConsoleSize ();

                        // clear our predictions store and update it
                        string cmd = string.Empty;
                        // Suggestions use only the first word, so they stay visible while
                        // arguments are typed.
                        if (mCmdLineText != string.Empty)
                                cmd = mCmdLineText.Split (new char[] { ' ' }) [0];
                        // hasSuggestions runs first because getSuggestions returns null for input
                        // shorter than minCmdLen. getSuggestions refills and returns the same list
                        // object.
                        if (hasSuggestions (cmd))
                                mSuggestions = getSuggestions (cmd);
                        else
                                mSuggestions.Clear ();
                }

                /**
                 * OnGUI()
                 * 
                 * This function creates the GUI for the console using IMGUI.
                 * 
                 * @return void
                 */
                void OnGUI()
                {
                        if (isDisabled)
                                return;

                        Event e = Event.current;
                        // Keys are only recorded here, and Update acts on the flags. A flag whose
                        // action cannot run yet, such as Return while closed, stays set until some
                        // other action calls resetKeys.
                        if (e.isKey && e.type == EventType.KeyDown && e.keyCode == KeyCode.BackQuote) {
                                hasHitBackQuote = true;
                        } else if (e.isKey && e.type == EventType.KeyDown && e.keyCode == KeyCode.Return) {
                                hasHitReturn = true;
                        } else if (e.isKey && e.type == EventType.KeyDown && e.keyCode == KeyCode.UpArrow) {
                                hasHitUpArrow = true;
                        } else if (e.isKey && e.type == EventType.KeyDown && e.keyCode == KeyCode.DownArrow) {
                                hasHitDownArrow = true;
                        } else if (e.isKey && e.type == EventType.KeyDown && e.keyCode == KeyCode.Tab) {
                                hasHitTab = true;
                        }

                        if (isOpen) {
                                // Saves the caller's depth and skin so both can be put back at the
                                // end. Depth int.MinValue draws the console above other OnGUI
                                // scripts. A null skin makes GUI.skin return Unity's built-in
                                // default skin while the console draws.
                                int myDepth = GUI.depth;
                                GUISkin skin = GUI.skin;
                                GUI.depth = int.MinValue;
                                GUI.skin = null;

                                // Get the active skin font for restoration later
                                Font skinFont = GUI.skin.font;

                                // Set the skin font to the console font
                                if (mFont == null)
                                        mFont = GUI.skin.font;
                                // The first time the console opens without setFont, mFont takes
                                // the default skin's font and keeps it afterwards.
                                if (mFont != null)
                                        GUI.skin.font = mFont;

                                // The display function draws the output and returns the edited
                                // command line, which replaces mCmdLineText on every frame the
                                // console is open.
                                if (mDisplayFunc != null)
                                        mCmdLineText = mDisplayFunc (mOutput);
                                // A line holding only a back-quote, as the toggle key can leave
                                // behind, is emptied. A back-quote after other text is kept.
                                if (mCmdLineText.Equals ("`"))
                                        mCmdLineText = string.Empty;

                                // Set back to caller's skin font
                                GUI.skin.font = skinFont;
                                // Restored in reverse order of change, so scripts drawn after this
                                // one see the caller's skin, font and depth.
                                GUI.skin = skin;
                                GUI.depth = myDepth;
                        }

                }

                /// <summary>
                /// An immutable command table entry. The two-argument constructor uses the
                /// description as help text.
                /// </summary>
                private class ConsoleObject
                {

                        public ConsoleObject(string desc, System.Func<SimpleContainer, string> func) : this (desc, desc, func)
                        {
                        }

                        public ConsoleObject(string desc, string helpText, System.Func<SimpleContainer, string> func)
                        {
                                mDescription = desc;
                                mMethod = func;
                                mHelpText = helpText;
                        }

                        // the description string
                        public string description {
                                get {
                                        return mDescription;
                                }
                        }
                        // the method function bound to the command
                        public System.Func<SimpleContainer, string> method {
                                get {
                                        return mMethod;
                                }
                        }
                        // any additional help
                        public string help {
                                get {
                                        return mHelpText;
                                }
                        }

                        private string mDescription;
                        private System.Func<SimpleContainer, string> mMethod;
                        private string mHelpText;
                }

                // Used to store command suggestions
                public struct SuggestionObject
                {
                        /// <summary>
                        /// One suggestion entry. cmdDesc is copied from the matching command's
                        /// description.
                        /// </summary>
                        public string cmdName;
                        public string cmdDesc;
                }

        }
}
