/*
 * Runs the ship's database terminal each frame. Process enables the browsing keys only once the
 * intro animation counter reaches 220, then handles leaving, then advances two timers of at least
 * 10 ms each: one turns and shrinks the globe, and the other blanks random cells of the fade mask.
 * Pages form a tree of DatabasePage nodes with children, a parent, an open flag and a navigation
 * index. Arrow keys move through the current page's children and up and down the tree, and cursor
 * mode scrolls the highlighted child's text and follows links found in it through the number keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace Game
{
    /**
     * Handles navigation in the database and renders the pages based on user inputs.
     * */
    class DatabaseProcessor
    {
        /// <summary>
        /// The system time of when the database animation was last updated.
        /// </summary>
        private long lastDatabaseIntroTime = 0;

        /// <summary>
        /// The system time of when the display faded.
        /// </summary>
        private long lastDatabaseFadeTime = 0;

        /// <summary>
        /// Class describing musical tones/notes/beeps.
        /// </summary>
        private Beeper beeper;

        /// <summary>
        /// Class which reads user's keystrokes and maps them onto class variables.
        /// </summary>
        private Input input;

        /// <summary>
        /// RNG algorithm.
        /// </summary>
        private Random random;

        /// <summary>
        /// Constructs a new database processor class and initializes the values.
        /// </summary>
        /// <param name="input">The user input processor.</param>
        /// <param name="beeper">The beeper class.</param>
        public DatabaseProcessor( Input input, Beeper beeper )
        {
            // The random generator is created once with the default System.Random seed and is used
            // only for the fade noise.
            this.input = input;
            this.beeper = beeper;
            this.random = new Random();
        }

        /// <summary>
        /// Checks for user interaction on the database interface, and modifies game state accordingly.
        /// </summary>
        /// <param name="system">The currently visited star system.</param>
        /// <param name="entity">The currently occupied entity.</param>
        public void Process( System system, Entity entity )
        {
            long currentTime = ProgramUtil.GetMillis();
            // While the intro is still playing, only leaving and the timers respond.
            if ( GameState.databaseIntroSequence >= 220 )
            {
                ProcessTerminalControls();
            }

            ProcessGeneralControls( system, entity );
            ProcessDatabaseIntroTimer( currentTime );
            ProcessDatabaseFadeTimer( currentTime );
        }

        /// <summary>
        /// Checks for user interaction on the database after the intro animation has completed.
        /// </summary>
        public void ProcessTerminalControls()
        {
            if ( !ProgramState.typing )
            {
                // The text is laid out beside any image or ground grid, so the width passed in is
                // 57 less the grid's first dimension plus 2. When both grids exist, the ground
                // grid's offset is used.
                int offset = 0;
                DatabasePage displayedPage = GameState.currentDatabasePage;
                if ( GameState.databaseCursoring == true && displayedPage.pages != null )
                    displayedPage = GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation];
                if ( displayedPage.image != null )
                    offset = displayedPage.image.GetLength( 0 ) + 2;
                if ( displayedPage.ground != null )
                    offset = displayedPage.ground.GetLength( 0 ) + 2;
                // Appending a break before splitting gives a trailing empty element, so
                // lines.Length - 1 is the text's line count as used below.
                string[] lines = ( displayedPage.GetCachedText( 57 - offset ) + "<br/>" ).Split( "<br/>" );

                if ( GameState.databaseCursoring )
                {
                    if ( input.upKey || input.wKey )
                    {
                        if ( GameState.databaseCursor > 0 )
                            GameState.databaseCursor--;
                    }
                    else if ( input.downKey || input.sKey )
                    {
                        // Scrolling stops once 32 lines remain below the cursor. For example, 40
                        // lines give lines.Length 41, so the cursor can reach 8; text of 32 lines
                        // or fewer cannot scroll.
                        if ( GameState.databaseCursor < lines.Length - 1 - 32 )
                            GameState.databaseCursor++;
                    }
                    else if ( input.leftKey || input.aKey )
                    {
                        beeper.BeepAcknowledge();
                        GameState.databaseCursoring = false;
                        GameState.databaseCursor = 0;
                    }
                    else if ( !input.rightKey && !input.dKey )
                    {
                        // Number keys 1 to 9 follow the first to ninth link in the highlighted
                        // child's text, and they are only checked on frames when neither right nor
                        // D is pressed.
                        if ( GameState.currentDatabasePage.open && GameState.currentDatabasePage.pages != null )
                        {
                            if ( input.oneKey )
                            {
                                GoToLink( 0, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.twoKey )
                            {
                                GoToLink( 1, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.threeKey )
                            {
                                GoToLink( 2, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.fourKey )
                            {
                                GoToLink( 3, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.fiveKey )
                            {
                                GoToLink( 4, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.sixKey )
                            {
                                GoToLink( 5, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.sevenKey )
                            {
                                GoToLink( 6, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.eightKey )
                            {
                                GoToLink( 7, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                            else if ( input.nineKey )
                            {
                                GoToLink( 8, GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation] );
                            }
                        }
                    }
                }
                else
                {
                    if ( input.upKey || input.wKey )
                    {
                        if ( GameState.currentDatabasePage.pages != null )
                        {
                            beeper.BeepMessage();
                            // Navigation wraps in both directions. For example, with 3 children,
                            // going up from 0 gives 2, and going down from 2 gives 0.
                            GameState.currentDatabasePage.navigation--;
                            if ( GameState.currentDatabasePage.navigation < 0 )
                                GameState.currentDatabasePage.navigation = GameState.currentDatabasePage.pages.Length - 1;
                            Graphics2D.RefreshDatabaseFade();
                        }
                    }
                    else if ( input.downKey || input.sKey )
                    {
                        if ( GameState.currentDatabasePage.pages != null )
                        {
                            beeper.BeepMessage();
                            GameState.currentDatabasePage.navigation++;
                            if ( GameState.currentDatabasePage.navigation >
                                 GameState.currentDatabasePage.pages.Length - 1 )
                                GameState.currentDatabasePage.navigation = 0;
                            Graphics2D.RefreshDatabaseFade();
                        }
                    }
                    else if ( input.leftKey || input.aKey )
                    {
                        beeper.BeepAcknowledge();
                        // Leaving a page closes it and resets its highlight; at the root, where
                        // there is no parent, the page is only closed.
                        GameState.currentDatabasePage.navigation = 0;
                        GameState.currentDatabasePage.open = false;
                        if ( GameState.currentDatabasePage.parent != null )
                            SetCurrentPage( GameState.currentDatabasePage.parent );
                    }
                    else if ( input.rightKey || input.dKey )
                    {
                        if ( GameState.currentDatabasePage.pages != null )
                        {
                            beeper.BeepAcknowledge();
                            // Cursor mode is entered only when the highlighted child is a leaf and
                            // the displayed text has fewer than 32 lines. In this mode the
                            // displayed page is the current page itself.
                            if ( lines.Length - 1 < 32 &&
                                 GameState.currentDatabasePage.pages[GameState.currentDatabasePage.navigation].pages ==
                                 null )
                            {
                                GameState.databaseCursoring = true;
                                GameState.databaseCursor = 0;
                            }
                            else
                            {
                                // The first right press only opens the current page. A second
                                // press, with the page already open, descends into the highlighted
                                // child, and that child is then marked open with its navigation
                                // reset to 0.
                                if ( GameState.currentDatabasePage.open )
                                    SetCurrentPage( GameState.currentDatabasePage.pages[GameState
                                        .currentDatabasePage.navigation] );
                                GameState.currentDatabasePage.open = true;
                                GameState.currentDatabasePage.navigation = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the static noise in the display in between page changes.
        /// </summary>
        private void SetCurrentPage( DatabasePage page )
        {
            // Every page change goes through here so the fade effect is refreshed each time.
            GameState.currentDatabasePage = page;
            Graphics2D.RefreshDatabaseFade();
        }

        /// <summary>
        /// Navigates to another page in the database.
        /// </summary>
        /// <param name="linkNumber">The index of the referenced page.</param>
        /// <param name="page">The current page.</param>
        private void GoToLink( int linkNumber, DatabasePage page )
        {
            string key = page.key;
            List<DatabasePage> links = new List<DatabasePage>();
            // Links are found by searching the page's localized text, lowercased, for each key in
            // the flat database, so matching ignores case.
            string text = ProgramState.language.GetText( "database page " + page.key ).ToLower();

            foreach ( string flatDatabaseKey in Resource.flatDatabase.Keys )
            {
                int index;
                // When the page's own key contains a candidate key, the search starts at the key's
                // length, skipping that many characters at the start of the text.
                if ( key.ToLower().Contains( flatDatabaseKey.ToLower() ) )
                    index = text.IndexOf( flatDatabaseKey.ToLower(), key.Length );
                else
                    index = text.IndexOf( flatDatabaseKey.ToLower() );
                if ( !key.ToLower().Equals( flatDatabaseKey.ToLower() ) )
                {
                    // The placeholder character stays in place when the index is -1 or at the last
                    // character, so such hits count only if they sit at index 0. Other hits must
                    // follow a space, '.', ':', '<', '>' or ','.
                    char preceding = '☺';
                    if ( index > 0 && index < text.Length - 1 )
                        preceding = text[index - 1];
                    if ( index == 0 || preceding == ' ' || preceding == '.' || preceding == ':' || preceding == '<' ||
                         preceding == '>' || preceding == ',' )
                        if ( index > -1 && Resource.flatDatabase.TryGetValue( flatDatabaseKey, out DatabasePage referencedPage ) &&
                             !links.Contains( referencedPage ) )
                        {
                            // The match position is stored on the shared page object itself, and
                            // each page is added only once.
                            referencedPage.indexOnPage = index;
                            links.Add( referencedPage );
                        }
                }
            }

            // A number beyond the count of links found is ignored with no beep.
            if ( linkNumber > links.Count - 1 )
            {
                return;
            }

            // Links are sorted by where they first appear in the text, so key 1 follows the
            // earliest link. For example, in "see stars, then planets", stars (index 4) comes
            // before planets (index 16).
            links.Sort( ( DatabasePage page1, DatabasePage page2 ) => { return page1.indexOnPage - page2.indexOnPage; } );

            beeper.BeepAcknowledge();
            // The view moves to the link's parent, and the highlight is set to the child whose key
            // matches case-insensitively; if no child matches, navigation keeps its old value.
            SetCurrentPage( links[linkNumber].parent );
            int nav = 0;
            foreach ( DatabasePage parentPageChild in links[linkNumber].parent.pages )
            {
                if ( parentPageChild.key.ToLower().Equals( links[linkNumber].key.ToLower() ) )
                {
                    GameState.currentDatabasePage.navigation = nav;
                    break;
                }

                nav++;
            }

            // Every ancestor is marked open, so going back up with the left key shows the path
            // expanded.
            DatabaseUtil.OpenAllParentsAbove( GameState.currentDatabasePage );

            GameState.databaseCursor = 0;
            GameState.databaseCursoring = false;
        }

        /// <summary>
        /// General section of database controls: open, close, etc.
        /// </summary>
        /// <param name="system">The currently visited star system.</param>
        /// <param name="entity">The currently occupied entity.</param>
        private void ProcessGeneralControls( System system, Entity entity )
        {
            // The pirate port test is made before leaving, against the system and entity passed
            // in.
            bool pirateBase = EntityUtil.IsPiratePort( system, entity );
            // L and Escape leave even while the destruction system is on. Leaving from a pirate
            // port with player3dZ under 32 while looking for the pirate station sends a
            // transmission about Grog's system and advances the story.
            if ( input.lKey || input.escapeKey )
            {
                Leave();
                if ( pirateBase && GameState.player3dZ < 32 && GameState.storyPoint == StoryConstant.LOOKING_FOR_PIRATE_STATION )
                {
                    TransmissionUtil.Send( 24, GameState.grogSystem,
                        ProgramState.language.GetText( "grogEnergySignature" ) );
                    GameState.storyPoint = StoryConstant.LOOKING_FOR_GROG;
                }
            }
            else if ( input.oKey || input.vKey )
            {
                // O and V leave through GameUtil.Transition, but are refused while the destruction
                // system is on; they also reset the view to the root page.
                if ( GameState.destructionSystemOn )
                {
                    ProgramUtil.Message( ProgramState.language.GetText( "cannotLeaveDestructOn" ) );
                    return;
                }

                SetCurrentPage( Resource.database );
                GameState.currentDatabasePage.open = false;
                GameState.currentDatabasePage.navigation = 0;
                GameState.databaseCursor = 0;
                GameState.databaseCursoring = false;
                GameUtil.Transition( GameState.zoom, 0 );
            }
        }

        /// <summary>
        /// Processes the animation of the globe on the centre screen.
        /// </summary>
        /// <param name="currentTime">The current system time.</param>
        private void ProcessDatabaseIntroTimer( long currentTime )
        {
            // Each tick is at least 10 ms apart. The last time is set to now rather than advanced
            // by 10, so missed ticks are not made up.
            if ( currentTime >= lastDatabaseIntroTime + 10 )
            {
                // The globe angle counts from 0 to 80 and then wraps to 0.
                GameState.planet3dAngleY++;
                if ( GameState.planet3dAngleY > 80 )
                    GameState.planet3dAngleY = 0;
                if ( GameState.databaseIntroSequence < 220 )
                {
                    // During the first 80 ticks the scale grows by 0.05 per tick while it is below
                    // 1.0. Ticks 201 to 219 shrink it toward 0.45 and slide the globe toward (68,
                    // 25). Once the counter reaches 220 it stops, and the terminal controls start.
                    if ( GameState.databaseIntroSequence < 80 &&
                         GameState.databaseIntroScale < 1.0f )
                        GameState.databaseIntroScale += 0.05f;
                    if ( GameState.databaseIntroSequence > 200 )
                    {
                        if ( GameState.databaseIntroScale > 0.45f )
                            GameState.databaseIntroScale -= 0.05f;
                        if ( GameState.databaseIntroPositionX < 68 )
                            GameState.databaseIntroPositionX++;
                        if ( GameState.databaseIntroPositionY < 25 )
                            GameState.databaseIntroPositionY++;
                    }

                    GameState.databaseIntroSequence++;
                }

                lastDatabaseIntroTime = currentTime;
            }
        }

        /// <summary>
        /// Processes the screen fade-in noise.
        /// </summary>
        /// <param name="currentTime">The current system time.</param>
        private void ProcessDatabaseFadeTimer( long currentTime )
        {
            if ( currentTime >= lastDatabaseFadeTime + 10 )
            {
                // Each tick sets 300 randomly chosen cells of the 58 by 34 mask to false; a cell
                // can be chosen more than once.
                for ( int i = 0; i < 300; i++ )
                    GameState.databaseFadeImage[random.Next( 58 ), random.Next( 34 )] = false;
                lastDatabaseFadeTime = currentTime;
            }
        }

        /// <summary>
        /// Leaves the database and clean up state.
        /// </summary>
        private void Leave()
        {
            // This applies the same page and cursor reset as the O/V exit, but returns straight to
            // the default ship room instead of transitioning.
            beeper.BeepAcknowledge();
            GameState.menuChoice = Constant.MENU_DEFAULT;
            GameState.room = Constant.ROOM_SHIP_DEFAULT;
            SetCurrentPage( Resource.database );
            GameState.currentDatabasePage.open = false;
            GameState.currentDatabasePage.navigation = 0;
            GameState.databaseCursor = 0;
            GameState.databaseCursoring = false;
        }
    }
}
