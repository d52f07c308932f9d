/*
 * Supplies the view navigation buttons as a button group whose buttons come from one of two
 * resource control lists, one with a play-view button and one without. Button ids are mapped in
 * both directions to ViewMoveCommands: clicks become ViewMoveEvent notifications, and the enable
 * queries and updates address buttons by command.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls {
    #region ViewMoveBox

    public class ViewMoveEventArgs : EventArgs {
        public ViewMoveCommands Command;
        public ViewMoveEventArgs( ViewMoveCommands cmd ) {
            Command = cmd;
        }
    }

    class ViewMoveBox : PSButtonGroup {

        public event EventHandler<ViewMoveEventArgs> ViewMoveEvent;

        /// <summary>
        /// When resources are not initialised no buttons are set, and OnPaint draws a labelled
        /// placeholder instead.
        /// </summary>
        internal ViewMoveBox( bool hasPlayView ) {
            Name = "ViewMoveBox";
            if ( PSResource.Initialized ) {
                string buttonList = hasPlayView ? "VMB_nrm" : "VMB_noPlayView";
                SetButtons( PSResource.Instance.GetControl( buttonList ) );
            }
        }

        /// <summary>
        /// Clicks with no subscriber, and ids other than the three known ones, are ignored.
        /// </summary>
        protected override void OnButtonClicked( string id ) {
            if ( ViewMoveEvent != null ) {
                switch ( id ) {
                    case "backView":
                        ViewMoveEvent.Invoke( this, new ViewMoveEventArgs( ViewMoveCommands.Back ) );
                        break;
                    case "gotoMenu":
                        ViewMoveEvent.Invoke( this, new ViewMoveEventArgs( ViewMoveCommands.GotoMenu ) );
                        break;
                    case "playView":
                        ViewMoveEvent.Invoke( this, new ViewMoveEventArgs( ViewMoveCommands.BackToPlayView ) );
                        break;
                }
            }
        }
        protected override void OnGotFocus( EventArgs e ) {
            base.OnGotFocus( e );
        }

        /// <summary>
        /// The placeholder is a white rectangle with a gray border and the class name drawn 3
        /// pixels inside it.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e ) {
            if ( !PSResource.Initialized ) {
                GraphicsLib.DrawBorderedRectangle( e.Graphics, ClientRectangle, Color.White, Color.Gray );
                Rectangle rec = ClientRectangle;
                rec.Inflate( -3, -3 );
                using ( Font font = new Font( "Arial", 10 ) ) {
                    e.Graphics.DrawString( GetType().Name, font, Brushes.Black, rec );
                }
            } else {
                base.OnPaint( e );
            }
        }
        public bool GetButtonEnable( ViewMoveCommands cmd ) {
            return GetButtonEnable( viewMoveCommandToControlName( cmd ) );
        }
        public void SetButtonEnable( ViewMoveCommands cmd, bool ena ) {
            SetButtonEnable( viewMoveCommandToControlName( cmd ), ena );
        }
        /// <summary>
        /// The inverse of the mapping in OnButtonClicked; any other command throws
        /// ArgumentException, which GetButtonEnable and SetButtonEnable pass on to their callers.
        /// </summary>
        private string viewMoveCommandToControlName( ViewMoveCommands cmd ) {
            switch ( cmd ) {
                case ViewMoveCommands.Back: return "backView";
                case ViewMoveCommands.GotoMenu: return "gotoMenu";
                case ViewMoveCommands.BackToPlayView: return "playView";
                default: throw new ArgumentException();
            }
        }
    }
    #endregion
}
