/*
 * Page control for MP that uses ccMPMenu as its bottom menu and adds video player scripts, styles
 * and a caption heading to the page.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.Controls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.MP
{
	public class ccMPPlayer : ccUniversalPlayer
	{
		public ccMPPlayer(TController Controller)
		{
			this.Controller = Controller;
		}

		protected override IMenu CreateBottomMenuControl()
		{
			return new ccMPMenu(GetMenuData(), Player);
		}

		protected override void BuildHeaders()
		{
			base.BuildHeaders();
			AddScript("~/scripts/video.js");
			AddScript("~/scripts/videoControl.js");
			AddCSS("~/Content/video-js.css");
			AddCSS("~/css/mpPlayer.css");
			// Points the video library's Flash fallback at the app-resolved swf path through an
			// inline script in the page header.
			Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\">videojs.options.flash.swf = '" + ResolveUrl("~/Content/video-js.swf") + "'</script>"));
			// The player must be an MPPlayer, or this cast throws.
			_mainPanel.Controls.Add(new LiteralControl("<h3>" + ((MPPlayer)Player).GetCaption() + "</h3>"));
		}
	}
}
