/*
 * Collects text input for a caller-supplied callback. ShowInput stores the callback, the character
 * limit and the starting text. On platforms other than iPhone and Android it sets the static
 * keyboardInput flag, so Update reads the physical keyboard each frame. On those two platforms the
 * text arrives instead as JSON messages handled by OnCustomInputAction. Both paths report the
 * current text through the callback and signal the end of input by calling it with no argument.
 * The flag and the callback are static, so every instance shares them.
 */
using UnityEngine;
using System;

namespace GalraLio.Helpers {
    using GalraLio.Helpers;

    /// <summary>
    /// логика для кросплатформенного ввода в игре
    /// </summary>
    public class InputHelper : MonoBehaviour {
        private static bool keyboardInput = false;
        private string currentInputString = string.Empty;        
        private int keyboardHeight = 0;
        private static CustomInputEnd CustomInputCallBack;
        private int maxCharacters;

        
        public delegate void CustomInputEnd(string data = null);
        public static InputHelper _instance;

        void Awake(){
            _instance = GetComponent<InputHelper>();
        }

        void Update()
        {
            if (keyboardInput)
            {
                // Return ends input by calling back with no argument but leaves keyboardInput set,
                // so typing is still read until Close.
                if (Input.GetKeyDown(KeyCode.Return))                
                {
                    if (CustomInputCallBack != null) CustomInputCallBack();
                }
                
                // Handle the backspace key
                if (Input.GetKeyDown(KeyCode.Backspace))
                {
                    if (currentInputString.Length > 0)
                    {
                        currentInputString = currentInputString.Substring(0, currentInputString.Length - 1);
                        if (CustomInputCallBack != null) CustomInputCallBack(currentInputString);
                    }
                }

                else if (Input.anyKey)
                {                    
                    // This branch is the else of the Backspace check, so typed characters are
                    // ignored in a frame where Backspace went down.
                    string inputString = Input.inputString;
                    if (inputString != String.Empty)
                    {
                        // Ignore mouse clicks
                        currentInputString += Input.inputString;
                        // The text is cut after appending. With the default limit of 18 and 17
                        // characters held, typing "ab" keeps only the first 18.
                        if (currentInputString.Length >= maxCharacters) currentInputString = currentInputString.Substring(0, maxCharacters);
                        if (CustomInputCallBack != null) CustomInputCallBack(currentInputString);
                    }
                }
            }
        }
        
        public void ShowInput(string inputText, CustomInputEnd callBack, int maxCharacters_ = 18)
        {
            Debug.Log("INPUT SHOW");
            CustomInputCallBack = callBack;
            keyboardHeight = 0;
            maxCharacters = maxCharacters_;
            currentInputString = inputText;            
            // Handle keyboard input
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
            {
                keyboardInput = true;
            }
            else
            {
                //Touch keyboard
                keyboardInput = false;
            }
        }

        #region Static Methods

        

        /// <summary>
        /// Only stops desktop keyboard polling; the stored callback and text stay as they are.
        /// </summary>
        public static void Close()
        {

            keyboardInput = false;
        }
        #endregion

        private void OnCustomInputAction(string data){
            Debug.Log("INPUT ACTION " + data);            
            var node = (NiceJson.JsonObject)NiceJson.JsonNode.ParseJsonString(data);
            int code = node["code"];
            switch (code)
            {
                case 0: //закончить ввод
                    if (CustomInputCallBack != null)
                    {
                        CustomInputCallBack();
                        // Cleared after the end call, so later text messages no longer reach this
                        // caller until ShowInput sets a new callback.
                        CustomInputCallBack = null;
                    }
                break;

                case 1: //высота клавиатуры
                    keyboardHeight = node["data"];
                    Debug.Log("keyboard height = " + keyboardHeight.ToString());
                break;

                case 2: //введен текст
                    string text = (string)node["data"];

                    // currentInputString holds the full text of the previous message, so a
                    // negative diff means characters were deleted.
                    int diff = text.Length - currentInputString.Length;
                    string stringToReturn = text;

                    // Past the limit, a deletion shrinks the returned text by the deleted count.
                    // With limit 18, a stored 25-character text and a new 24-character one, diff
                    // is -1 and the first 17 characters are returned. When the text grows, the
                    // first 18 are returned.
                    if (text.Length > maxCharacters)
                        if (diff < 0)
                            stringToReturn = text.Substring(0, Mathf.Clamp(maxCharacters + diff, 0, maxCharacters));
                        else
                            stringToReturn = text.Substring(0, maxCharacters);

                    currentInputString = text;

                    if (CustomInputCallBack != null) CustomInputCallBack(stringToReturn);
                break;
            }            
        }
    }
}
