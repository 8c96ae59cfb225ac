/*
 * Owns the player's UserData. Initialize creates an empty stage list only when no data is present,
 * the JSON helpers write out or replace that data with Newtonsoft.Json, and FindStageData looks a
 * stage up by id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZP1Engine
{
	public class User : ClassHandle<User>
	{
		private UserData _data;

		public UserData Data => _data;

		public override void Initialize(Action finish = null, object parameter = null)
		{
			CreateNewUserData();
			
			finish?.Invoke();
		}

		private void CreateNewUserData()
		{
			// Keeps data that SetUserDataFromJson loaded before Initialize ran.
			if (_data != null)
			{
				return;
			}
			
			_data = new UserData();
			_data.Stages = new List<StageModel>();
		}

		public string GetUserDataAsJson()
		{
			return JsonConvert.SerializeObject(_data, Formatting.Indented);
		}
		
		public void SetUserDataFromJson(string json)
		{
			// Null or empty input leaves the current data untouched.
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			
			_data = JsonConvert.DeserializeObject<UserData>(json);
		}

		/// <summary>
		/// Returns null when no stage matches. It needs _data loaded first, and every stored stage
		/// needs a non-null Id, or Equals throws.
		/// </summary>
		public StageModel FindStageData(string stageId)
		{
			return _data.Stages.Find(stage => stage.Id.Equals(stageId));
		}
	}
	
	public class UserData
	{
		public List<StageModel> Stages;
	}
}
