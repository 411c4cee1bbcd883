/*
 * Renders a node as an HTML5 video element set up for video.js, using the URL the node controller
 * returns, and collects no answer.
 */
using System;
using System.IO;
using System.Web.UI;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
    public class ccFlashVideo : ccBaseQuestion
    {
		public ccFlashVideo(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
			: base(node, dataProvider)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		    var video = (string) nodeController.GetNodeData();

		    var type = GetVideoType(video);
            Controls.Add(new LiteralControl("<video id='video1' class='video-js vjs-default-skin mpvideo' width='800' height='480'" + @"
										data-setup='{""controls"" : true, ""autoplay"" : true, ""preload"" : ""auto""}'>" + @"
										<source src='" + video + @"' type='" + type + @"'></video>"));
		}

        /// <summary>
        /// Picks the MIME type from the extension: ".flv" gives video/x-flv, while ".mp4", any
        /// other extension or none gives video/mp4.
        /// </summary>
        private string GetVideoType(string video)
        {
            switch (Path.GetExtension(video))
            {
                    case ".mp4": return "video/mp4";
                    case ".flv": return "video/x-flv";
            }
            return "video/mp4";
        }

        public override void ShowWriteAnswer()
        {
        }

        /// <summary>
        /// No answer is collected, so this is always null.
        /// </summary>
        public override object UserAnswer
        {
            get { return null; }
        }
    }
}
