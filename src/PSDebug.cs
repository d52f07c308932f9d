/*
 * Process-wide static logging: one optional log file, which can be encrypted, receives timestamped
 * lines and exception dumps. Writes are skipped while no file is open, so CreateLogFile must run
 * before logging has any effect. CloseLogFile releases the writer and then the streams beneath it.
 * IsDesignMode is a separate, cached check of the host process name.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace daldenia.PSResourceLib {
    public class PSDebug {
	
        /// <summary>
        /// Three-state cache: -1 means not yet checked, 1 means the process name contains devenv, 0
        /// means otherwise; the process lookup runs only once.
        /// </summary>
        static int isDesignMode = -1;

        public static bool IsDesignMode {
            get {
                if ( isDesignMode == -1 ) {
                    isDesignMode = Process.GetCurrentProcess().ProcessName.Contains( "devenv" ) ? 1 : 0;
                }
                return isDesignMode > 0;
            }
        }

        public static void CreateLogFile( string path ) {
            CreateLogFile( path, null );
        }

        static FileStream fileStream_;
        static EncryptStream encStream_;
        static StreamWriter logStream_;

        /// <summary>
        /// FileMode.Create truncates an existing file. Disposing the previous writer first also
        /// closes the stream it wraps; when a key is given, the new writer sits on an EncryptStream
        /// over the file.
        /// </summary>
        public static void CreateLogFile( string path, byte[] encKey ) {
            if ( logStream_ != null ) {
                logStream_.Dispose();
            }

            Stream stream = fileStream_ = new FileStream( path, FileMode.Create, FileAccess.Write );
            if ( encKey != null ) {
                stream = encStream_ = new EncryptStream( fileStream_, encKey );
            }
            logStream_ = new StreamWriter( stream, System.Text.Encoding.UTF8 );
        }

        public static void CloseLogFile() {
            if ( logStream_ != null ) {
                logStream_.Close();
                logStream_.Dispose();
                logStream_ = null;
            }
            if ( encStream_ != null ) {
                encStream_.Close();
                encStream_.Dispose();
                encStream_ = null;
            }
            if ( fileStream_ != null ) {
                fileStream_.Close();
                fileStream_.Dispose();
                fileStream_ = null;
            }
        }

        public static void LogException( string title, Exception ex ) {
            Log( "Exception : {0}", title );
            LogException( ex );
        }
        /// <summary>
        /// Inner exceptions are written first, recursively and wrapped in marker lines, so the
        /// innermost cause appears at the top; the Data entries and the stack trace follow the type
        /// and message.
        /// </summary>
        public static void LogException( Exception ex ) {
            if ( ex.InnerException != null ) {
                log( "InnerException --->" );
                LogException( ex.InnerException );
                log( "<--- InnerException" );
            }

            log( timeString() + ex.GetType().Name + " : " + ex.Message  );
            if ( ex.Data != null ) {
                foreach ( var o in ex.Data.Keys ) {
                    log( o.ToString() + " : " + ex.Data[o] );
                }
            }
            if ( ex.StackTrace != null ) {
                log( ex.StackTrace.ToString() );
            }
        }

        public static void Log( string fmt, params object[] pr ) {
            log( timeString() + String.Format( fmt, pr ) );
        }

        /// <summary>
        /// Flushes after every line; when no file is open, the text is dropped.
        /// </summary>
        public static void log( string str ) {
            if ( logStream_ != null ) {
                logStream_.WriteLine( str );
                logStream_.Flush();
            }
        }
        /// <summary>
        /// Hour, minute and second, two digits each, followed by two spaces; 9:05:03 gives 090503.
        /// </summary>
        static string timeString() {
            DateTime dt = DateTime.Now;
            return string.Format( "{0:D2}{1:D2}{2:D2}  ", dt.Hour, dt.Minute, dt.Second );
        }
    }
}
