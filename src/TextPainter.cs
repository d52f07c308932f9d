using System;
using System.Collections.Generic;
using System.Drawing;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// 文字と文字装飾を組み合わせた文字列を表示するためのクラス
	/// </summary>
	/// <remarks>
	/// <code>
	/// 例：文字列の装飾
	/// \n			--	文字列を\nで分割して改行するために利用
	/// <[img_btn]>	--	img_btnという文字列をイメージ名として取り扱う
	/// 								<[img_btn]>	(<[img_btn]> -> IMAGE[img_btn] が描かれる)
	/// たとえば、文字列に"○\nボタンA <[img_btn]>"と含まれくる場合、
	/// Graphicsを通じて描画された際に	"○
	///									 ボタンA (<[img_btn]> -> IMAGE[img_btn] が描かれる)"
	/// のように表示される。また、文字に続くイメージ装飾は行の高さの中央に配置される。
	/// </code>
	/// </remarks>
	public class TextPainter
	{
		/// <summary>
		/// 文字列に含まれるイメージの描画のためのオブジェクト
		/// </summary>
		private class ImagePaintObject : PaintObject
		{
			private ImageElement imgEl_;

			/// <summary>
			/// ImagePaintObjectを初期化します
			/// </summary>
			/// <param name="ie">描画するイメージ</param>
			public ImagePaintObject(ImageElement ie)
			{
				imgEl_ = ie;
			}

			/// <summary>
			/// オブジェクトのサイズを取得します
			/// </summary>
			/// <param name="g">測定に使用するGraphics</param>
			/// <param name="font">描画するフォント</param>
			/// <returns>オブジェクトのサイズ</returns>
			public Size MeasureObject(Graphics g, Font font)
			{
				return imgEl_.Rect.Size;
			}
			/// <summary>
			/// イメージを描画する
			/// </summary>
			/// <param name="g">描画に使用するGraphics</param>
			/// <param name="font">描画に使用するフォント</param>
			/// <param name="brush">描画に使用する絵筆</param>
			/// <param name="pos">描画する位置</param>
			public void Draw(Graphics g, Font font, Brush brush, Point pos)
			{
				g.DrawImage(imgEl_.Image, pos.X, pos.Y, imgEl_.Rect, GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// 行内の任意の部分の描かれる情報を格納したクラス
		/// </summary>
		private class TextLine
		{
			/// <summary>
			/// 行内の任意の部分の描かれる情報を格納したクラス
			/// </summary>
			private class TextData
			{
				/// <summary>
				/// 描画オブジェクト
				/// </summary>
				public PaintObject PaintObject;
				/// <summary>
				/// 描画公算寸法
				/// </summary>
				public Size Size;

				public TextData(PaintObject po)
				{
					this.PaintObject = po;
				}
			}

			private Size lineSize_;
			private List<TextData> textData_ = new List<TextData>();

			/// <summary>
			/// TextLineを初期化します。
			/// </summary>
			/// <param name="g">測定・描画に使用するGraphics</param>
			/// <param name="font">測定・描画に使用するフォント</param>
			/// <param name="lineText">文字列</param>
			public TextLine(Graphics g, Font font, string lineText)
			{
				// An empty line, such as the one from consecutive "\n", still takes the height of
				// a single space so blank lines keep vertical spacing; its width is 0.
				if (lineText.Length == 0) {
					SizeF s = g.MeasureString(" ", font, 0, StringFormat.GenericTypographic);
					lineSize_.Width = 0;
					lineSize_.Height = (int)Math.Ceiling(s.Height);
					return;
				}

				string openMark = "<[";
				string closeMark = "]>";
				while (lineText.Length > 0) {
					int closePos;
					// A tag needs both "<[" at the start and a later "]>"; without the closing
					// mark the text falls through and is drawn as plain text.
					if (lineText.StartsWith(openMark) && ((closePos = lineText.IndexOf(closeMark)) != -1)) {
						// The key is the text between the marks, e.g. "<[img_btn]>rest" gives closePos =
						// 9 and key "img_btn".
						string key = lineText.Substring(2, closePos - 2);
						if (PSResource.Instance.HasImage(key)) {
							textData_.Add(new TextData(new ImagePaintObject(PSResource.Instance.GetImage(key))));
						}
						else {
							// An unknown image key is drawn literally, marks included, so a
							// misspelled tag stays visible.
							textData_.Add(new TextData(new TextPaintObject(openMark + key + closeMark)));
						}
						lineText = lineText.Substring((closePos + closeMark.Length));
					}
					else {
						int runEnd;
						// The search starts at index 1 so a leading "<[" with no closing "]>" does
						// not produce an empty run and loop forever.
						if ((runEnd = lineText.IndexOf(openMark, 1)) == -1) { runEnd = lineText.Length; }
						textData_.Add(new TextData(new TextPaintObject(lineText.Substring(0, runEnd))));
						lineText = lineText.Substring(runEnd);
					}
				}

				// Measurement runs after splitting so the line height is the tallest run, which
				// Draw needs for vertical centering.
				foreach (TextData td in textData_) {
					td.Size = td.PaintObject.MeasureObject(g, font);
					lineSize_.Width += td.Size.Width;
					lineSize_.Height = Math.Max(lineSize_.Height, td.Size.Height);
				}
			}

			/// <summary>
			/// 行を描画するのに必要なサイズを取得します
			/// </summary>
			public Size Size {
				get { return lineSize_; }
			}
			
			/// <summary>
			/// 行の描画を行う
			/// </summary>
			/// <param name="g">描画に利用するGraphics</param>
			/// <param name="pos">描画位置</param>
			/// <param name="font">描画に使用するフォント</param>
			/// <param name="textBrush">描画に使用する絵筆</param>
			public void Draw(Graphics g, Point pos, Font font, Brush textBrush)
			{
				foreach (TextData td in textData_) {
					// Each run is centered in the line height, e.g. a 10 px text run in a 24 px
					// line is drawn 7 px lower.
					Point p = new Point(pos.X, pos.Y + (lineSize_.Height - td.Size.Height) / 2);
					td.PaintObject.Draw(g, font, textBrush, p);
					pos.X += td.Size.Width;
				}
			}
		}

		/// <summary>
		/// 文字列に含まれる、文字の描画のためのオブジェクト
		/// </summary>
		private class TextPaintObject : PaintObject
		{
			private static StringFormat strfmt_;

			private string text_;

			public TextPaintObject(string text)
			{
				// The StringFormat is built once and shared by every TextPaintObject.
				if (strfmt_ == null) {
					strfmt_ = new StringFormat();
					strfmt_.Alignment = StringAlignment.Near;
					strfmt_.LineAlignment = StringAlignment.Near;
					// NoWrap and NoClip with width 0 in MeasureString keep each run on one line,
					// so run widths can simply be added.
					strfmt_.FormatFlags = StringFormatFlags.FitBlackBox
											| StringFormatFlags.NoWrap
											| StringFormatFlags.NoClip;
					strfmt_.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
					strfmt_.Trimming = StringTrimming.None;
				}
				text_ = text;
			}
			public Size MeasureObject(Graphics g, Font font)
			{
				SizeF size = g.MeasureString(text_, font, 0/*無限*/, strfmt_);
				return GraphicsLib.CeilSize(size);
			}
			public void Draw(Graphics g, Font font, Brush brush, Point pos)
			{
				g.DrawString(text_, font, brush, pos, strfmt_);
			}
		}
		/// <summary>
		/// TextPaintObjectやImagePaintObjectといった描画オブジェクトのインターフェイス
		/// </summary>
		private interface PaintObject
		{
			/// <summary>
			/// オブジェクトの描画に必要なサイズを計測する
			/// </summary>
			Size MeasureObject(Graphics g, Font font);
			void Draw(Graphics g, Font font, Brush brush, Point pos);
		}

		private List<TextLine> lines = new List<TextLine>();
		private Size totalSize_ = new Size();
		
		/// <summary>
		/// TextPainterを初期化します。
		/// </summary>
		/// <param name="g">測定に使用するGraphics</param>
		/// <param name="font">測定に使用するフォント</param>
		/// <param name="text">測定する文字列</param>
		public TextPainter(Graphics g, Font font, string text)
		{
			// Only '\n' splits lines; a '\r' from "\r\n" stays in the text and is measured as part
			// of the line.
			foreach (string line in text.Split('\n')) {
				TextLine tl = new TextLine(g, font, line);
				lines.Add(tl);
				totalSize_.Width = Math.Max(totalSize_.Width, tl.Size.Width);
				// Lines stack downward, so total height is the sum of line heights and total width
				// is the widest line.
				totalSize_.Height += tl.Size.Height;
			}
		}

		/// <summary>
		/// 描画に必要なサイズを取得します
		/// </summary>
		public Size Size
		{
			get { return totalSize_; }
		}
		/// <summary>
		/// 文字列を描画する
		/// </summary>
		/// <param name="g">描画に利用するGraphics</param>
		/// <param name="pos">描画開始位置</param>
		/// <param name="font">描画に使用するフォント</param>
		/// <param name="textBrush">描画に使用する絵筆オブジェクト</param>
		public void Draw(Graphics g, Point pos, Font font, Brush textBrush)
		{
			foreach (TextLine tl in lines) {
				tl.Draw(g, pos, font, textBrush);
				pos.Y += tl.Size.Height;
			}
		}
	}
}
