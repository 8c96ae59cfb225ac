/*
 * Checks the static GameManager settings and user, the JSON save and load of User, and
 * StageManager hiding and showing children when it enters a tree.
 */
using Godot;
using Xunit;

namespace ZP1Engine.Tests
{
	public class GameTests
	{
		[Fact]
		public void SoundSettingRaisesEventOnEveryAssignmentButNotOnInitialize()
		{
			var events = 0;
			void Count(bool enable) => events++;
			// The event is static, so finally removes the counter to keep it out of later tests.
			EventsManager.OnSoundSetEnable += Count;
			try
			{
				GameManager.Settings.SoundEnable = false;
				// Initialize turns sound back on without raising the event, so the count stays at
				// one. Each later assignment raises it, even with an unchanged value.
				GameManager.Settings.Initialize();
				Assert.True(GameManager.Settings.SoundEnable);
				Assert.Equal(1, events);

				GameManager.Settings.SoundEnable = true;
				GameManager.Settings.SoundEnable = true;
				Assert.Equal(3, events);
			}
			finally
			{
				EventsManager.OnSoundSetEnable -= Count;
			}
		}

		[Fact]
		public void GameStartInitializesSettingsAndUser()
		{
			new GameManager().Initialize("slot1");
			Assert.True(GameManager.Settings.SoundEnable);
			Assert.Empty(GameManager.User.Data.Stages);
			Assert.Null(GameManager.User.FindStageData("a"));
		}

		[Fact]
		public void UserStageProgressRoundTripsThroughJson()
		{
			var user = new User();
			user.Initialize();
			Assert.Empty(user.Data.Stages);
			user.Data.Stages.Add(new StageModel { Id = "a", CurrentStage = 2 });

			var loaded = new User();
			loaded.SetUserDataFromJson(user.GetUserDataAsJson());
			// Empty and null JSON leave the loaded stages in place, and so does Initialize.
			loaded.SetUserDataFromJson("");
			loaded.SetUserDataFromJson(null);
			loaded.Initialize();
			Assert.Equal(2, loaded.FindStageData("a").CurrentStage);
			Assert.Null(loaded.FindStageData("b"));
		}

		[Fact]
		public void StageStartHidesThenShowsChildrenAndSkipsNullPath()
		{
			var tree = new SceneTree();
			// The first manager has a hide path and a null show path, which leaves its child
			// hidden. The second shows the same node it hid, so its child ends up visible.
			foreach (var (hide, show) in new[] { ("Parts", null), ("Parts", "Parts") })
			{
				var stageManager = new StageManager();
				var parts = new Node2D { Name = "Parts" };
				parts.AddChild(new Node2D());
				stageManager.AddChild(parts);
				stageManager.Set("_hideChildsOnStart", new NodePath(hide));
				stageManager.Set("_showChildsOnStart", show == null ? null : new NodePath(show));
				tree.Root.AddChild(stageManager);
				Assert.Equal(show != null, ((Node2D)parts.GetChildren()[0]).Visible);
			}
		}
	}
}
