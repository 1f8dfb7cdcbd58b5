/*
 * A UI scene that asks a multiple-choice question. A caller resets it with a question and title,
 * adds answer buttons that each carry a response text and a right or wrong handler, sets which
 * character bubble to show, then calls Show. On activation the buttons are laid out in a column
 * with wrap-around up/down focus, and the question is shown with the first button focused.
 * Pressing an answer hides the buttons and shows its response. A fresh press of gamepad A or Enter
 * then closes the panel after a right answer, or returns to the question after a wrong one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Tomahawk.Runtime;
using Tomahawk.Runtime.Logic;
using Tomahawk.Runtime.Logic.UI;
using Tomahawk.Runtime.Rendering;
using Tomahawk.Runtime.Player;
using Tomahawk.Runtime.Resources;


namespace MelmeVan.Logic.UI
{
    public class QuestionPanelScene : XUIScene
    {
        /// <summary>
        /// Done hides and deactivates the scene; Question shows the buttons; the two answer states
        /// show the chosen response and wait for a confirm press.
        /// </summary>
        private enum PanelStates
        {
            Question,
            RightAnswer,
            WrongAnswer,
            Done
        }

        /// <summary>
        /// Starts as Done, so OnUpdate handles no input until OnActivate moves the state to
        /// Question.
        /// </summary>
        private PanelStates currentState = PanelStates.Done;
        public enum CharacterBubles
        {
            Atram,
            Pater
        }

        private XUILabel lbQuestion;
        private XUILabel lbAnswer;
        private XUILabel lbTitle;
        
        private XUIImage imBubbleAtram;
        private XUIImage imBubblePater;

        /// <summary>
        /// Created by the first ResetAwnsers call. AddAnwser and OnActivate both use it, so
        /// ResetAwnsers must come first.
        /// </summary>
        private List<XUIButton> awnsersList;
        
        private MelmeVanManager gameManager;
        private XUIImage imBg;
        private CharacterBubles charBubble;

        
        /// <summary>
        /// Write-only; presentScene reads it on activation, so it must be set before Show.
        /// </summary>
        public CharacterBubles CharBubble
        {
            set { charBubble = value; }
        }
        /// <summary>
        /// Last update's confirm state; a press counts only when it starts while the response is
        /// shown.
        /// </summary>
        private bool prevAPress = false;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            lbQuestion = (XUILabel)GetControlByName("lbQuestion");
            lbAnswer = (XUILabel)GetControlByName("lbAnswer");
            lbTitle = (XUILabel)GetControlByName("lbTitle");
            imBg = (XUIImage)GetControlByName("imBg");
            imBubbleAtram = (XUIImage)GetControlByName("imBubbleAtram");
            imBubblePater = (XUIImage)GetControlByName("imBubblePater");


            this.PausableObject = true;
            // OnUpdate reads this manager's PauseRecentlyDeactivated flag.
            this.gameManager = (MelmeVanManager)Tomahawk.Runtime.Logic.XWorld.Instance.GetObject("MelmeVanManager");
        }

        public void ResetAwnsers(string QuestionText, string Title)
        {
            lbQuestion.TextComponent.SetText(QuestionText);
            lbTitle.TextComponent.SetText(Title);
            if (awnsersList == null)
            {
                awnsersList = new List<XUIButton>();
            }
            // Each old button is detached and destroyed before the list is cleared, so asking a
            // new question does not pile up buttons.
            foreach (XUIControl answerButton in awnsersList)
            {
                RemoveChildControl(answerButton);
                answerButton.Destroy();
            }
            awnsersList.Clear();
        }

        public void AddAnwser(string Answer, string Response, bool isRightOne)
        {
            // Created with this scene as owner, and initialized only after its text, style, user
            // data and handler are set.
            XUIButton btn = (XUIButton)Tomahawk.Runtime.Logic.XWorld.Instance.CreateObject(
                            false, typeof(XUIButton), this, "", "");

            btn.TextComponent.Text = Answer;
            btn.TextComponent.StyleName = "ExamenQuestionFont";
            btn.TextComponent.bDoesWordWrap = true;
            // The response text travels in UserData and is shown by showAnswerResult when the
            // button is pressed.
            btn.UserData = Response;
            // Right and wrong buttons differ only in their handler: both show the response, but a
            // confirm then leads to Done or back to Question.
            if (isRightOne)
            {
                btn.ButtonPressed += RightAwnser_ButtonPressed;
            }
            else
            {
                btn.ButtonPressed += WrongAwnser_ButtonPressed;
            }
            btn.Initialize();
            AddChildControl(btn);

            awnsersList.Add(btn);
        }

        void RightAwnser_ButtonPressed(XUIControl sourceControl)
        {
            // UserData is read with as, so non-string data becomes null, which showAnswerResult
            // turns into empty text.
            changeState(PanelStates.RightAnswer, sourceControl.UserData as string);
        }

        void WrongAwnser_ButtonPressed(XUIControl sourceControl)
        {
            changeState(PanelStates.WrongAnswer, sourceControl.UserData as string);
        }


        /// <summary>
        /// Main functions
        /// </summary>

        public void Show()
        {
            Visible = true;
            Activate();
        }

        private void changeState(PanelStates newState, string param)
        {
            // The state is stored before the switch acts on it; OnUpdate reads it on every update.
            currentState = newState;

            switch (newState)
            {
                case PanelStates.Done:
                    Deactivate();
                    Visible = false;
                    break;
                case PanelStates.Question:
                    showAnswers(true);
                    showAnswerResult(false, "");
                    
                    break;
                case PanelStates.RightAnswer:
                    
                    showAnswers(false);                    
                    showAnswerResult(true, param);
                    // Marks confirm as already held, so a press still down from choosing this
                    // answer cannot dismiss the response in the next update.
                    prevAPress = true;
                    break;
                case PanelStates.WrongAnswer:
                    
                    showAnswers(false);
                    showAnswerResult(true, param);
                    // Same hold guard as the right answer, so the chosen response stays visible
                    // until a new press.
                    prevAPress = true;
                    break;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            initializeKeypadInput();
            // prepareAnswers must run before Question state, because the Question branch focuses
            // the first button whose focus links were just set.
            prepareAnswers();
            changeState(PanelStates.Question, "");
            // assumes parameters to be set
            presentScene();
        }

        private void presentScene()
        {
            imBubbleAtram.Visible = false;
            imBubblePater.Visible = false;

            switch (charBubble)
            {
                case CharacterBubles.Atram:
                    imBubbleAtram.Visible = true;
                    break;
                case CharacterBubles.Pater:
                    imBubblePater.Visible = true;
                    break;
                // Any other value falls back to the Atram bubble.
                default:
                    imBubbleAtram.Visible = true;
                    break;
            }
        }

        private void prepareAnswers()
        {
            // calc positions
            int idx = 0;
            int next, prev;
            foreach (XUIButton btn in awnsersList)
            {
                // calc position and dimensions for button
                btn.SetPosition(250, 315 + 90 * idx, 775, 40);

                // assign focus references
                next = idx + 1;
                // Focus wraps around: with three buttons, button 2's Down is button 0 and button
                // 0's Up is button 2; a single button points to itself.
                if (next >= awnsersList.Count) next = 0;

                prev = idx - 1;
                if (prev < 0) prev = awnsersList.Count - 1;

                // down
                btn.FocusReferences.Down = awnsersList[next].UIName;

                // up
                btn.FocusReferences.Up = awnsersList[prev].UIName;


                ++idx;
            }

        }

        private void showAnswers(bool enabled)
        {
            foreach (XUIButton btn in awnsersList)
            {
                btn.Visible = enabled;
            }

            // Indexes the first button, so at least one answer must have been added before the
            // Question state is entered.
            if (enabled) awnsersList[0].Focus();
            else ClearFocus();
        }

        private void showAnswerResult(bool enabled, string value)
        {
            // Null from the Done and Question transitions, or from non-string UserData, becomes
            // empty text.
            if (value == null)
                value = "";

            if (enabled)
            {



                lbAnswer.TextComponent.SetText(value);

                lbAnswer.Visible = true;
                lbQuestion.Visible = false;
            }
            else
            {
                lbAnswer.Visible = false;
                lbQuestion.Visible = true;
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            // Skips all input handling while the manager reports that a pause was recently
            // deactivated.
            if (gameManager.PauseRecentlyDeactivated) return;

            // check state and button states
            switch (currentState)
            {
                case PanelStates.RightAnswer:
                    // activate game

                    PlayerManager.Player priPlayer = Engine.Instance.PlayerManager.DefaultPlayer;

                    if (priPlayer == null) // no player object created yet!
                        return;

                    GamePadButtons gb = Engine.Instance.InputManager.GetGamePadButtonState(priPlayer.GamepadIndex);

                    //compute according gamepad state
                    bool pressedA = (gb.A == ButtonState.Pressed) || Engine.Instance.InputManager.GetKeyboardIsDown(Keys.Enter);
                    // Edge detection: while prevAPress is true, holding confirm does nothing.
                    // Releasing it clears the flag, and the next press moves on.
                    if (!prevAPress)
                    {
                        if (pressedA)
                        {
                            changeState(PanelStates.Done, null);
                        }
                    }
                    prevAPress = pressedA;


                    break;

                case PanelStates.WrongAnswer:
                    // back to question

                    PlayerManager.Player aPlayer = Engine.Instance.PlayerManager.DefaultPlayer;

                    if (aPlayer == null) // no player object created yet!
                        return;

                    GamePadButtons gb2 = Engine.Instance.InputManager.GetGamePadButtonState(aPlayer.GamepadIndex);

                    //compute according gamepad state
                    bool pressedA2 = (gb2.A == ButtonState.Pressed) || Engine.Instance.InputManager.GetKeyboardIsDown(Keys.Enter);
                    if (!prevAPress)
                    {
                        if (pressedA2)
                        {
                            // Returns to Question, which shows the buttons again and refocuses the
                            // first one so the player can choose again.
                            changeState(PanelStates.Question, null);
                        }
                    }
                    prevAPress = pressedA2;
                    break;
            }
        }
    }
}
