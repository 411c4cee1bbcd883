/*
 * Turns a slide-lecture package into a per-session menu and drives the learner through it.
 * SlideLectionMixer reads the package's one or two group nodes and orders the first group's
 * children with WrongSlideOrderComparer. It writes menu rows into the universal dataset, adding up
 * to five shuffled questions under the second group. SlideLectionPlayer plugs that mixer, its
 * navigator and SLChecker into the base player, and serves the page slide data, playback limits
 * and moves between slides, middle questions and the final test. The Slide table, keyed by node
 * ID, supplies each slide's second and file name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Web;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Services;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.UniversalPlayer.Navigation;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.SL
{
	public class SlideLectionMixer : ITestMixer
	{
		public void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			// Only nodes typed as groups count; the first becomes the slide group and a second,
			// when present, the final test group.
			NorlavexScormData.NodeRow[] groups = dsStorage.Node.Where(i => i.NodeTypeRow.TypeName == "группа").ToArray();
			if (groups.Length != 1 && groups.Length != 2)
			{
				throw new TracedException("При генерации сесси слайдлекции произошла ошибка: неверное количество групповых узлов ({0}), должно быть 1 или 2.", groups.Length);
			}

			NorlavexScormData.NodeRow group = groups[0];

			int currentOrderNumber = -1;

			var slidesGroup = AddMenuItem(StudySession.StudySessionID, dsUniversal, group, 0, null);

			slidesGroup.IsEnabled = true;
			slidesGroup.OrderNumber = 0;
			NorlavexUniversal.MenuNodeRow currMenuParentNode = null;
			int lastSlideTime = -1;

			// Slides end up ordered by their second in the recording, while other nodes are placed
			// by their package OrderNumber.
			var slideOrWrongOrderNodes = group.GetNodeRows()
				.OrderBy(i => i, new WrongSlideOrderComparer(dsStorage))
				.ToArray();

			// Turns on at the first node that is not a slide and never resets, so only the slides
			// before the first middle question start enabled.
			bool startDisable = false;

			foreach (NorlavexScormData.NodeRow node in slideOrWrongOrderNodes)
			{
				// Slides sharing a second collapse into one menu row: the later slide is written
				// over the current row by SetProperties. E.g. slides at 0, 0 and 10 s give rows
				// with order 0 and 1, and the first row ends up holding the second slide.
				int nodeSlideTime = -1;
				if (node.NodeTypeRow.TypeName == "слайд")
					nodeSlideTime = (int)dsStorage.Tables["Slide"].Rows.Find(node.NodeID)["SlideSecond"];
				else
					startDisable = true;

				//Если [слайд лекция] или [новая секунда] (т.к. далее будут в одной группе то просто передаем текущий slideMenuItem)
				if (nodeSlideTime != lastSlideTime || node.NodeTypeRow.TypeName != "слайд")
					currMenuParentNode = AddMenuItem(StudySession.StudySessionID, dsUniversal, node, ++currentOrderNumber, slidesGroup);
				else
					SetProperties(StudySession.StudySessionID, node, currentOrderNumber, slidesGroup, currMenuParentNode);
				
				if (currMenuParentNode.NodeType == "слайд")
					lastSlideTime = nodeSlideTime;

				if (!startDisable)
					currMenuParentNode.IsEnabled = true;
			}

			// The test group row gets order 1, which the page uses to tell test items by their
			// parent; it stays disabled until MoveToItog opens it.
			if (groups.Length == 2)
			{
				NorlavexScormData.NodeRow testGroup = groups[1];
				var testItogMenuItem = AddMenuItem(StudySession.StudySessionID, dsUniversal, testGroup, 0, null);
				testItogMenuItem.OrderNumber = 1;
				testItogMenuItem.IsEnabled = false;

				NorlavexScormData.NodeRow[] questionsRows = testGroup.GetNodeRows();
				Random rnd = new Random();
				// Sorting by a random key shuffles the questions; Take(5) keeps at most five,
				// fewer when the group holds fewer.
				foreach (NorlavexScormData.NodeRow question in questionsRows.OrderBy(i => rnd.Next()).Take(5))
				{
					AddMenuItem(StudySession.StudySessionID, dsUniversal, question, currentOrderNumber++, testItogMenuItem);
				}

			}
		}

		private NorlavexUniversal.MenuNodeRow AddMenuItem(Guid StudySessionID, NorlavexUniversal dsUniversal, NorlavexScormData.NodeRow slide, int orderNumber, IMenuItem ParentMenuItem)
		{
			NorlavexUniversal.MenuNodeRow menuItem = dsUniversal.MenuNode.NewMenuNodeRow();

			SetProperties(StudySessionID, slide, orderNumber, ParentMenuItem, menuItem);

			dsUniversal.MenuNode.AddMenuNodeRow(menuItem);

			return menuItem;
		}

		/// <summary>
		/// Also used to overwrite an existing row when slides merge, which gives that row a fresh
		/// MenuNodeID as well. Order 0 makes a row both active and enabled; ParentID is left unset
		/// for top-level rows.
		/// </summary>
		private static void SetProperties(Guid StudySessionID, NorlavexScormData.NodeRow slide, int orderNumber, IMenuItem ParentMenuItem, NorlavexUniversal.MenuNodeRow menuItem)
		{
			menuItem.StudySessionID = StudySessionID;
			menuItem.MenuNodeID = Guid.NewGuid();
			menuItem.NodeID = new Guid(slide.NodeID);
			menuItem.Caption = slide.Caption;
			menuItem.IsActiveNode = orderNumber == 0;
			menuItem.IsEnabled = menuItem.IsActiveNode;
			menuItem.NodeType = slide.NodeTypeRow.TypeName;
			menuItem.OrderNumber = orderNumber;
			if (ParentMenuItem != null)
				menuItem.ParentID = ParentMenuItem.MenuNodeID;
		}
	}

	public class WrongSlideOrderComparer : IComparer<NorlavexScormData.NodeRow>
	{
		readonly NorlavexScormData _dsStorage;
	

		public WrongSlideOrderComparer(NorlavexScormData dsStorage)
		{
			if (dsStorage == null) throw new ArgumentNullException("dsStorage");

			_dsStorage = dsStorage;
		}

		/// <summary>
		/// Two slides compare by SlideSecond, anything else by OrderNumber, and a tie returns 1 so
		/// distinct rows never compare equal. E.g. slides at 40 s and 15 s sort as 15, 40 whatever
		/// their package order, while a slide and a question keep package order.
		/// </summary>
		public int Compare(NorlavexScormData.NodeRow x, NorlavexScormData.NodeRow y)
		{
			if (Equals(x, y))
				return 0;

			//если оба слайды то сравниваем слайдлекционное время
			if (x.NodeTypeRow.TypeName == y.NodeTypeRow.TypeName && y.NodeTypeRow.TypeName == "слайд")
			{
				if ((int)_dsStorage.Tables["Slide"].Rows.Find(x.NodeID)["SlideSecond"] >= (int)_dsStorage.Tables["Slide"].Rows.Find(y.NodeID)["SlideSecond"])
					return 1;
				else
					return -1;
			}

			if (x.OrderNumber >= y.OrderNumber)
				return 1;
			else return -1;
		}
	}

	public class SlideLectionPlayer : TUniversalPlayer
	{
		private ResourceManager _rm;

		protected override ITestMixer CreateMixer()
		{
			return new SlideLectionMixer();
		}

		protected override TSimpleNavigator CreateNavigator()
		{
			return new SLNavigation(_dsUniversal, _dsStorage, GetMenuData());
		}

		protected override ITestChecker CreateChecker()
		{
			return new SLChecker(getdsStorage());
		}

		public SlideLectionPlayer(IStudySession StudySession, IController Controller)
			: base(StudySession, Controller)
		{
		}

		public override object GetAdditionalData(string AdditionalDataID)
		{
			return rm.GetString(AdditionalDataID, Thread.CurrentThread.CurrentCulture);
		}

		protected ResourceManager rm
		{
			get
			{
				if (_rm == null)
				{
					_rm = new ResourceManager("Campus.Learning.UniversalPlayer.CustomPlayers.SL.rsAddionalData", typeof(rsAddionalData).Assembly);
				}
				return _rm;
			}
		}


		/// <summary>
		/// Builds values that ccSlideLection writes as script variables, so each already carries
		/// its quotes. ZipPassword is the generated password's UTF-16 bytes in Base64 inside double
		/// quotes, URL names the session's zip, and slidesData is a JSON array in single quotes.
		/// E.g. a slide a.jpg at 12 s becomes {"name":"a.jpg","position":"12", "IsSlide":"true"}, a
		/// question at order 3 {"order":"3", "IsSlide":"false"}.
		/// </summary>
		public Dictionary<string, string> GetProductVars()
		{
			string pwd = Controller.Services.GetService<IPasswordGenerator>().Generate(StudySession.TrainingProduct, "internal");

			string tmp = "";
			byte[] p = Encoding.Unicode.GetBytes(pwd);
			tmp = Convert.ToBase64String(p);

			string data = "";
			//name: имя слайда, position: секунда слайда
			var dsSlideRows = dsStorage.Tables["Slide"].Rows;
			foreach (var menuItem in this.GetMenuData()[0].Children)
			{
				if (menuItem.MenuNodeType == EMenuNodeType.Slide)
				{
					var row = dsSlideRows.Find(menuItem.NodeID);
					data += (data == "" ? "" : ",") + "{\"name\":\"" + (string)row["SlideFileName"] + "\",\"position\":\"" + (int)row["SlideSecond"] + "\", \"IsSlide\":\"true\"}";
				}
				else
				data += (data == "" ? "" : ",") + "{\"order\":\"" + menuItem.OrderNumber + "\", \"IsSlide\":\"false\"}";
			}

			var hash = new Dictionary<string, string> { { "ZipPassword", "\"" + tmp.Replace("\"", "\"\"") + "\"" }, { "URL", "'" + StudySession.TPID + ".zip'" }, { "slidesData", "'[" + data + "]'" } };
			return hash;
		}

		/// <summary>
		/// Gives the furthest second playback may reach: the start of the first slide after the
		/// last enabled one, or that enabled slide's own second when none follows. E.g. slides
		/// enabled up to 30 s with the next at 45 s give 45.
		/// </summary>
		public int GetMaxAllowedSlidePosition()
		{
			var sampleSlideRow = dsStorage.Tables["Slide"].Rows.Find(
				this.GetMenuData()[0].Children
				.Where(i => i.MenuNodeType == EMenuNodeType.Slide)
				.OrderByDescending(i => i.OrderNumber)
				.FirstOrDefault().NodeID);


			IMenuItem LastSlideNode = this.GetMenuData()[0].Children
				.Where(i => i.IsEnabled && i.MenuNodeType == EMenuNodeType.Slide)
				.OrderByDescending(i => i.OrderNumber)
				.FirstOrDefault();

			var LastSlideRow = dsStorage.Tables["Slide"].Rows.Find(LastSlideNode.NodeID);

			IMenuItem NextSlideNode = this.GetMenuData()[0].Children
				.Where(i => i.OrderNumber > LastSlideNode.OrderNumber && i.MenuNodeType == EMenuNodeType.Slide)
				.OrderBy(i => i.OrderNumber)
				.FirstOrDefault();

			DataRow NextSlideRow = null;
			if (NextSlideNode != null)
				NextSlideRow = dsStorage.Tables["Slide"].Rows.Find(NextSlideNode.NodeID);

			if (NextSlideRow != null)
				return (int)NextSlideRow["SlideSecond"];

			return (int)LastSlideRow["SlideSecond"];
		}

		public int GetMaxSlidePosition()
		{
			var sampleSlideRow = dsStorage.Tables["Slide"].Rows.Find(
				this.GetMenuData()[0].Children
				.Where(i => i.MenuNodeType == EMenuNodeType.Slide)
				.OrderByDescending(i => i.OrderNumber)
				.FirstOrDefault().NodeID);

			return (int) sampleSlideRow["SlideSecond"]; 
		}

		/// <summary>
		/// With a test group, enables it and all its questions before navigating there; without
		/// one, the session is finished.
		/// </summary>
		public void MoveToItog()
		{
			IMenuItem[] items = GetMenuData();

			if (items.Length == 2)
			{
				items[1].IsEnabled = true;
				foreach (IMenuItem item in items[1].Children)
				{
					item.IsEnabled = true;
				}
				Navigator.MoveItem(items[1]);
			}
			else
			{
				Finish();
			}
		}

		public void MoveToSlides()
		{
			IMenuItem[] items = GetMenuData();
			Navigator.MoveItem(items[0].Children[0]);
		}

		/// <summary>
		/// A wrong answer rewinds the learner to the slides since the previous question. A correct
		/// one moves on, or to the final test when the current item is the last slide-group child.
		/// </summary>
		public void ProcessMiddleAnswer(decimal userResult, decimal maxResult)
		{
			if (userResult < maxResult)
			{
				IMenuItem currItem = Navigator.GetCurrent();

				IMenuItem Parent = currItem.ParentItem;

				#region Обработка ситуации на ВОПРОСЕ. В случае повторной попытки (для вопроса)
				// The nearest earlier non-slide item is the previous question; without one,
				// prevOrderNumber stays -1 and the rewind starts at order 0.
				IMenuItem[] PrevNodes = Parent.Children
					.Where(o => o.OrderNumber < currItem.OrderNumber && o.MenuNodeType != EMenuNodeType.Slide)
					.OrderByDescending(i => i.OrderNumber)
					.Take(1)
					.ToArray();

				int prevOrderNumber = -1;
				if (PrevNodes.Length != 0)
					prevOrderNumber = PrevNodes[0].OrderNumber;

				//делаем недоступными все вопросы и слайды после предыдущего 
				Parent.Children
					.Where(o => o.OrderNumber > prevOrderNumber && o.OrderNumber <= currItem.OrderNumber)
					.ToList()
					.ForEach(o => o.IsEnabled = false);

				//текущий = первый после предыдущего
				IMenuItem nextWithEnabledSlides = Parent.Children.FirstOrDefault(o => o.OrderNumber == prevOrderNumber + 1);
				nextWithEnabledSlides.IsEnabled = true;
				#endregion


				//Делаем доступными всех соседей после предыдущего (с самим предыдущим)
				bool endOfSlides = false;
				// Re-enables the run of slides from that first item up to the next non-slide item.
				// E.g. orders 0–1 slides, 2 question, 3–4 slides, 5 current question: a wrong
				// answer disables 3 to 5, enables 3 and 4 again and moves to 3.
				int indexOfNextWithOpenSlides = Parent.Children.ToList().IndexOf(nextWithEnabledSlides);
				for (int i = indexOfNextWithOpenSlides; i < Parent.Children.Length; i++)
				{
					IMenuItem currMenuItem = Parent.Children[i];

					if (currMenuItem.MenuNodeType != EMenuNodeType.Slide)
						endOfSlides = true;

					if (!endOfSlides)
						currMenuItem.IsEnabled = true;
				}
				Navigator.MoveItem(nextWithEnabledSlides);
			}
			else if (Navigator.GetCurrent() == GetMenuData()[0].Children.Last())
				MoveToItog(); // слайды просмотрены: итоговое тестирование
			else Navigator.MoveNext();
		}

		public string GetContentPath()
		{
			IHTMLUrlParser parser = Controller.Services.GetService<IHTMLUrlParser>();
			return parser.GetContentPath(StudySession);
		}

		/// <summary>
		/// Matches extensions on the lower-cased path, so the returned name is the lower-cased
		/// form; throws TracedException when the content folder has no .wma, .wav or .mp3 file.
		/// </summary>
		public string GetSoundFileName()
		{
			string fileName = Directory.GetFiles((string)StudySession.TrainingProduct.Content).Select(i => i.ToLower()).FirstOrDefault(i => i.EndsWith(".wma") || i.EndsWith(".wav") || i.EndsWith(".mp3"));

			if (fileName == null)
			{
				throw new TracedException("Звуковой файл не найден!");
			}
			return HttpUtility.UrlPathEncode(Path.GetFileName(fileName));
		}
	}
}
