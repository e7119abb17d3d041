/*
 * Defines the game's goals, the play counters that drive them, and how both are saved, loaded and
 * checked. GoalManager builds each Goal in its constructor, some only on tablets or when custom
 * photos are available. ListGoals' order is used for saving, loading, checking and display. When a
 * puzzle is finished, SetCompletedPuzzle bumps the counters, awards SPECIAL goals straight from
 * the finished puzzle, then runs CheckGoals, which compares each counter-driven goal's progress
 * with its GoalValue. A Goal reads its progress back from the manager's counters or the star
 * count, and stores only its obtained flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using UnityEngine.SceneManagement;
using VoxelBusters.EssentialKit;

public class GoalManager
{
	public Goal GoalCompletePuzzles1;
	public Goal GoalCompletePuzzles2;
	public Goal GoalCompletePuzzles3;
	public Goal GoalCompletePuzzles4;
	public Goal GoalCompletePuzzles5;
	public Goal GoalCompletePuzzles6;
	public Goal GoalCompletePuzzles7;
	public Goal GoalCompletePuzzles8;
	public Goal GoalCompletePuzzles9;
	public Goal GoalCompletePuzzles10;
	public Goal GoalCompletePuzzles11;
	public Goal GoalCompletePuzzles12;
	public Goal GoalDailyExclusive1;
	public Goal GoalCompleteSize2x2;
	public Goal GoalCompleteSize3x3;
	public Goal GoalCompleteSize4x4;
	public Goal GoalCompleteSize5x5;
	public Goal GoalCompleteSize6x6;
	public Goal GoalCompleteSize8x8;
	public Goal GoalCompleteSize10x10;
	/// <summary>
	/// The 13x13, 16x16 and 20x20 goals, like GoalTimePuzzle4 and GoalRotatePuzzle3, are created
	/// only on tablets and stay null otherwise.
	/// </summary>
	public Goal GoalCompleteSize13x13;
	public Goal GoalCompleteSize16x16;
	public Goal GoalCompleteSize20x20;
	public Goal GoalStars1;
	public Goal GoalStars2;
	public Goal GoalStars3;
	public Goal GoalStars4;
	public Goal GoalStars5;
	public Goal GoalStars6;
	public Goal GoalStars7;
	public Goal GoalStars8;
	public Goal GoalStars9;
	public Goal GoalTimePuzzle1;
	public Goal GoalTimePuzzle2;
	public Goal GoalTimePuzzle3;
	public Goal GoalTimePuzzle4;
	public Goal GoalRotatePuzzle1;
	public Goal GoalRotatePuzzle2;
	public Goal GoalRotatePuzzle3;
	/// <summary>
	/// Stays null unless created in the constructor; SetCompletedPuzzle and GoalList both allow for
	/// that.
	/// </summary>
	public Goal GoalCustomPhoto;
	public List<Goal> ListGoals = new List<Goal> ();
	/// <summary>
	/// SetPlayedPuzzle and SetCompletedPuzzle increment these counters, which are persisted under
	/// s.stats keys. GetGoalProgress reads the per-size counters, choosing one by a goal's
	/// GoalValue2.
	/// </summary>
	public int NumCompletedPuzzles;
	public int NumCompletedPuzzles2x2;
	public int NumCompletedPuzzles3x3;
	public int NumCompletedPuzzles4x4;
	public int NumCompletedPuzzles5x5;
	public int NumCompletedPuzzles6x6;
	public int NumCompletedPuzzles8x8;
	public int NumCompletedPuzzles10x10;
	public int NumCompletedPuzzles13x13;
	public int NumCompletedPuzzles16x16;
	public int NumCompletedPuzzles20x20;
	public int NumDailyExclusiveCompletedPuzzles;
	public int NumPlayedPuzzles;

	public GoalManager ()
	{
		// Arguments are ID, text ID, game services ID, star reward, whether to show progress,
		// GoalValue, GoalValue2, progress kind and IsOnGameCenter. Here GoalValue 1 means one
		// completed puzzle is needed. GoalValue2 4 is the 2 × 2 cell count, which GetGoalProgress
		// maps to NumCompletedPuzzles2x2.
		GoalCompleteSize2x2 = new Goal ("completesize2x2", "completesize", "xxx", 1, false, 1, 4, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize2x2);
		
		GoalCompleteSize3x3 = new Goal ("completesize3x3", "completesize", "xxx", 2, false, 1, 9, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize3x3);
		
		GoalCompleteSize4x4 = new Goal ("completesize4x4", "completesize", "xxx", 3, false, 1, 16, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize4x4);
		
		GoalCompleteSize5x5 = new Goal ("completesize5x5", "completesize", "xxx", 4, false, 1, 25, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize5x5);
		
		GoalCompleteSize6x6 = new Goal ("completesize6x6", "completesize", "xxx", 5, false, 1, 36, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize6x6);

		GoalCompleteSize8x8 = new Goal ("completesize8x8", "completesize", "xxx", 6, false, 1, 64, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize8x8);

		GoalCompleteSize10x10 = new Goal ("completesize10x10", "completesize", "xxx", 7, false, 1, 100, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
		ListGoals.Add (GoalCompleteSize10x10);

		if (Globals.IsTablet ()) {
			GoalCompleteSize13x13 = new Goal ("completesize13x13", "completesize", "xxx", 8, false, 1, 169, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
			ListGoals.Add (GoalCompleteSize13x13);

			GoalCompleteSize16x16 = new Goal ("completesize16x16", "completesize", "xxx", 9, false, 1, 256, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
			ListGoals.Add (GoalCompleteSize16x16);

			GoalCompleteSize20x20 = new Goal ("completesize20x20", "completesize", "xxx", 10, false, 1, 400, Goal.GOAL_PROGRESS.NUM_COMPLETED_SIZE, true);
			ListGoals.Add (GoalCompleteSize20x20);
		}
		
		// SPECIAL goals are awarded only in SetCompletedPuzzle. For time goals, GoalValue is the
		// time limit and GoalValue2 is the minimum cell count of the puzzle. The first goal
		// compares completedTime directly, while the rest compare completedTime divided by 60.
		GoalTimePuzzle1 = new Goal ("timepuzzle1", "timepuzzlesecs", "xxx", 1, false, 30, 16, Goal.GOAL_PROGRESS.SPECIAL, true);
		ListGoals.Add (GoalTimePuzzle1);

		GoalTimePuzzle2 = new Goal ("timepuzzle2", "timepuzzlemins", "xxx", 2, false, 5, 64, Goal.GOAL_PROGRESS.SPECIAL, true);
		ListGoals.Add (GoalTimePuzzle2);

		GoalTimePuzzle3 = new Goal ("timepuzzle3", "timepuzzlemins", "xxx", 3, false, 15, 100, Goal.GOAL_PROGRESS.SPECIAL, true);
		ListGoals.Add (GoalTimePuzzle3);

		if (Globals.IsTablet ()) {
			GoalTimePuzzle4 = new Goal ("timepuzzle4", "timepuzzlemins", "xxx", 5, false, 75, 400, Goal.GOAL_PROGRESS.SPECIAL, true);
			ListGoals.Add (GoalTimePuzzle4);
		}
		
		// GoalValue -1 plays no part in the check. Only the cell count in GoalValue2 and rotation
		// being enabled matter.
		GoalRotatePuzzle1 = new Goal ("rotatepuzzle1", "rotatepuzzle", "xxx", 3, false, -1, 36, Goal.GOAL_PROGRESS.SPECIAL, true);
		ListGoals.Add (GoalRotatePuzzle1);
		
		GoalRotatePuzzle2 = new Goal ("rotatepuzzle2", "rotatepuzzle", "xxx", 5, false, -1, 100, Goal.GOAL_PROGRESS.SPECIAL, true);
		ListGoals.Add (GoalRotatePuzzle2);

		if (Globals.IsTablet ()) {
			GoalRotatePuzzle3 = new Goal ("rotatepuzzle3", "rotatepuzzle", "xxx", 10, false, -1, 400, Goal.GOAL_PROGRESS.SPECIAL, true);
			ListGoals.Add (GoalRotatePuzzle3);
		}
		
		// Outside these conditions GoalCustomPhoto stays null and has no entry in ListGoals.
		if (!Globals.IsWeb () && !Globals.HasNotCustomPhoto ()) {
			GoalCustomPhoto = new Goal ("customphoto", "customphoto", "xxx", 1, false, -1, -1, Goal.GOAL_PROGRESS.SPECIAL, true);
			ListGoals.Add (GoalCustomPhoto);
		}
		
		// Progress-counted goals leave GoalValue2 at -1 because only NUM_COMPLETED_SIZE goals read
		// it when getting progress.
		GoalDailyExclusive1 = new Goal ("dailyexclusive1", "dailyexclusive", "xxx", 1, true, 1, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES, true);
		ListGoals.Add (GoalDailyExclusive1);
		
		GoalCompletePuzzles1 = new Goal ("completepuzzles1", "completepuzzles", "xxx", 1, true, 5, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles1);
		
		GoalCompletePuzzles2 = new Goal ("completepuzzles2", "completepuzzles", "xxx", 2, true, 25, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles2);
		
		GoalCompletePuzzles3 = new Goal ("completepuzzles3", "completepuzzles", "xxx", 3, true, 50, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles3);
		
		GoalCompletePuzzles4 = new Goal ("completepuzzles4", "completepuzzles", "xxx", 4, true, 100, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles4);
		
		GoalCompletePuzzles5 = new Goal ("completepuzzles5", "completepuzzles", "xxx", 6, true, 250, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles5);
		
		GoalCompletePuzzles6 = new Goal ("completepuzzles6", "completepuzzles", "xxx", 10, true, 500, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles6);
		
		GoalCompletePuzzles7 = new Goal ("completepuzzles7", "completepuzzles", "xxx", 15, true, 1000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles7);
		
		GoalCompletePuzzles8 = new Goal ("completepuzzles8", "completepuzzles", "xxx", 20, true, 2000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, true);
		ListGoals.Add (GoalCompletePuzzles8);
		
		// From here on, the last argument sets IsOnGameCenter to false, for completepuzzles9 to 12
		// and starman6 to 9.
		GoalCompletePuzzles9 = new Goal ("completepuzzles9", "completepuzzles", "xxx", 20, true, 3000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, false);
		ListGoals.Add (GoalCompletePuzzles9);
		
		GoalCompletePuzzles10 = new Goal ("completepuzzles10", "completepuzzles", "xxx", 25, true, 5000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, false);
		ListGoals.Add (GoalCompletePuzzles10);
		
		GoalCompletePuzzles11 = new Goal ("completepuzzles11", "completepuzzles", "xxx", 25, true, 7500, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, false);
		ListGoals.Add (GoalCompletePuzzles11);
		
		GoalCompletePuzzles12 = new Goal ("completepuzzles12", "completepuzzles", "xxx", 50, true, 10000, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_PUZZLES, false);
		ListGoals.Add (GoalCompletePuzzles12);
		
		GoalStars1 = new Goal ("starman1", "starman", "xxx", 3, true, 100, -1, Goal.GOAL_PROGRESS.NUM_STARS, true);
		ListGoals.Add (GoalStars1);
		
		GoalStars2 = new Goal ("starman2", "starman", "xxx", 4, true, 250, -1, Goal.GOAL_PROGRESS.NUM_STARS, true);
		ListGoals.Add (GoalStars2);
		
		GoalStars3 = new Goal ("starman3", "starman", "xxx", 5, true, 500, -1, Goal.GOAL_PROGRESS.NUM_STARS, true);
		ListGoals.Add (GoalStars3);
		
		GoalStars4 = new Goal ("starman4", "starman", "xxx", 10, true, 1000, -1, Goal.GOAL_PROGRESS.NUM_STARS, true);
		ListGoals.Add (GoalStars4);
		
		GoalStars5 = new Goal ("starman5", "starman", "xxx", 20, true, 2000, -1, Goal.GOAL_PROGRESS.NUM_STARS, true);
		ListGoals.Add (GoalStars5);

		GoalStars6 = new Goal ("starman6", "starman", "xxx", 20, true, 3000, -1, Goal.GOAL_PROGRESS.NUM_STARS, false);
		ListGoals.Add (GoalStars6);

		GoalStars7 = new Goal ("starman7", "starman", "xxx", 25, true, 5000, -1, Goal.GOAL_PROGRESS.NUM_STARS, false);
		ListGoals.Add (GoalStars7);

		GoalStars8 = new Goal ("starman8", "starman", "xxx", 25, true, 7500, -1, Goal.GOAL_PROGRESS.NUM_STARS, false);
		ListGoals.Add (GoalStars8);

		GoalStars9 = new Goal ("starman9", "starman", "xxx", 50, true, 10000, -1, Goal.GOAL_PROGRESS.NUM_STARS, false);
		ListGoals.Add (GoalStars9);
	}

	/// <summary>
	/// Writes every counter, including tablet-only sizes. Each goal then stores its flag under
	/// "s.g." plus its ID, so IDs must stay unique and unchanged for saved flags to be found again.
	/// </summary>
	public void Save ()
	{
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles", this.NumCompletedPuzzles);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles2x2", this.NumCompletedPuzzles2x2);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles3x3", this.NumCompletedPuzzles3x3);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles4x4", this.NumCompletedPuzzles4x4);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles5x5", this.NumCompletedPuzzles5x5);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles6x6", this.NumCompletedPuzzles6x6);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles8x8", this.NumCompletedPuzzles8x8);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles10x10", this.NumCompletedPuzzles10x10);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles13x13", this.NumCompletedPuzzles13x13);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles16x16", this.NumCompletedPuzzles16x16);
		NorvitiaSave.SetInt ("s.stats.NumCompletedPuzzles20x20", this.NumCompletedPuzzles20x20);
		NorvitiaSave.SetInt ("s.stats.NumDailyExclusiveCompletedPuzzles", this.NumDailyExclusiveCompletedPuzzles);
		NorvitiaSave.SetInt ("s.stats.NumPlayedPuzzles", this.NumPlayedPuzzles);
		for (int i = 0; i < this.ListGoals.Count; i++) {
			this.ListGoals [i].Save ();
		}
	}
	
	/// <summary>
	/// Each read passes OverwriteWith.Highest to NorvitiaSave. NumCompletedPuzzles must be loaded
	/// before NumPlayedPuzzles, because it is that key's default when the key is missing.
	/// </summary>
	public void Load (NorvitiaSave.SaveType saveType)
	{
		NumCompletedPuzzles = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles2x2 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles2x2", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles3x3 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles3x3", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles4x4 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles4x4", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles5x5 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles5x5", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles6x6 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles6x6", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles8x8 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles8x8", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles10x10 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles10x10", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles13x13 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles13x13", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles16x16 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles16x16", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumCompletedPuzzles20x20 = NorvitiaSave.GetInt ("s.stats.NumCompletedPuzzles20x20", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumDailyExclusiveCompletedPuzzles = NorvitiaSave.GetInt ("s.stats.NumDailyExclusiveCompletedPuzzles", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
		NumPlayedPuzzles = NorvitiaSave.GetInt ("s.stats.NumPlayedPuzzles", NumCompletedPuzzles, saveType, NorvitiaSave.OverwriteWith.Highest);
		for (int i = 0; i < this.ListGoals.Count; i++) {
			this.ListGoals [i].Load (saveType);
		}
	}

	/// <summary>
	/// Returns true when a reached goal was not obtained before the call. ObtainedGoal is still
	/// called for goals already obtained, which gives it the chance to make its one-time report for
	/// those.
	/// </summary>
	public bool CheckGoals ()
	{
		bool newGoals = false;
		for (int i = 0; i < ListGoals.Count; i++) {
			Goal goal = ListGoals [i];
			if (CheckReachedGoal (goal)) {
				if (!goal.Obtained) {
					newGoals = true;
				}
				goal.ObtainedGoal ();
			}
		}
		return newGoals;
	}

	/// <summary>
	/// SPECIAL goals never count as reached here; SetCompletedPuzzle awards them. For example,
	/// completepuzzles2 with NumCompletedPuzzles at 25 gives 25 &gt;= 25, so it is reached.
	/// </summary>
	private bool CheckReachedGoal (Goal g)
	{
		if (g.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL) {
			return false;
		}
		return g.GetGoalProgress () >= g.GoalValue;
	}

	public void SetPlayedPuzzle ()
	{
		this.NumPlayedPuzzles++;
	}

	/// <summary>
	/// With a null pdi, no counter or SPECIAL goal changes, but CheckGoals still runs. Widths
	/// without a matching branch raise only the total.
	/// </summary>
	public void SetCompletedPuzzle (PackDataItem pdi, int completedTime)
	{
		if (pdi != null) {
			this.NumCompletedPuzzles++;
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 2) {
				this.NumCompletedPuzzles2x2++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 3) {
				this.NumCompletedPuzzles3x3++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 4) {
				this.NumCompletedPuzzles4x4++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 5) {
				this.NumCompletedPuzzles5x5++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 6) {
				this.NumCompletedPuzzles6x6++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 8) {
				this.NumCompletedPuzzles8x8++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 10) {
				this.NumCompletedPuzzles10x10++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 13) {
				this.NumCompletedPuzzles13x13++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 16) {
				this.NumCompletedPuzzles16x16++;
			}
			if (SceneMain.Instance.ThePuzzle.puzzleWidth == 20) {
				this.NumCompletedPuzzles20x20++;
			}
			
			// A puzzle counts as daily when its parent is either the daily or the premium daily
			// pack group.
			if (pdi.Parent == SceneMain.Instance.ThePacksBehaviour.DailyPackDataGroup || pdi.Parent == SceneMain.Instance.ThePacksBehaviour.PremiumDailyPackDataGroup) {
				this.NumDailyExclusiveCompletedPuzzles++;
			}
			// Any pack item whose ID is "custom" or contains "custom-" awards the custom photo
			// goal on its first completion.
			if (this.GoalCustomPhoto != null && !this.GoalCustomPhoto.Obtained) {
				if (pdi.ID == "custom" || pdi.ID.Contains ("custom-")) {
					this.GoalCustomPhoto.ObtainedGoal ();
				}
			}
			
			// For example, a 4 × 4 puzzle has 16 cells, which meets GoalValue2 16. A completedTime
			// of 30 then meets GoalValue 30, while 31 does not.
			if (this.GoalTimePuzzle1 != null && !this.GoalTimePuzzle1.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalTimePuzzle1.GoalValue2) {
					if (completedTime <= this.GoalTimePuzzle1.GoalValue) {
						this.GoalTimePuzzle1.ObtainedGoal ();
					}
				}
			}

			// Integer division rounds down. For an 8 × 8 puzzle (64 cells), completedTime 359
			// gives 359 / 60 = 5 <= 5 and passes, while 360 gives 6 and fails.
			if (this.GoalTimePuzzle2 != null && !this.GoalTimePuzzle2.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalTimePuzzle2.GoalValue2) {
					if (completedTime / 60 <= this.GoalTimePuzzle2.GoalValue) {
						this.GoalTimePuzzle2.ObtainedGoal ();
					}
				}
			}

			if (this.GoalTimePuzzle3 != null && !this.GoalTimePuzzle3.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalTimePuzzle3.GoalValue2) {
					if (completedTime / 60 <= this.GoalTimePuzzle3.GoalValue) {
						this.GoalTimePuzzle3.ObtainedGoal ();
					}
				}
			}

			if (this.GoalTimePuzzle4 != null && !this.GoalTimePuzzle4.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalTimePuzzle4.GoalValue2) {
					if (completedTime / 60 <= this.GoalTimePuzzle4.GoalValue) {
						this.GoalTimePuzzle4.ObtainedGoal ();
					}
				}
			}

			// Rotation goals need only enough cells and rotation enabled, with no time limit. For
			// example, a 6 × 6 puzzle meets rotatepuzzle1's 36.
			if (this.GoalRotatePuzzle1 != null && !this.GoalRotatePuzzle1.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalRotatePuzzle1.GoalValue2) {
					if (SceneMain.Instance.ThePuzzle.rotationEnabled) {
						this.GoalRotatePuzzle1.ObtainedGoal ();
					}
				}
			}
			
			if (this.GoalRotatePuzzle2 != null && !this.GoalRotatePuzzle2.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalRotatePuzzle2.GoalValue2) {
					if (SceneMain.Instance.ThePuzzle.rotationEnabled) {
						this.GoalRotatePuzzle2.ObtainedGoal ();
					}
				}
			}

			if (this.GoalRotatePuzzle3 != null && !this.GoalRotatePuzzle3.Obtained) {
				if (SceneMain.Instance.ThePuzzle.puzzleWidth * SceneMain.Instance.ThePuzzle.puzzleWidth >= this.GoalRotatePuzzle3.GoalValue2) {
					if (SceneMain.Instance.ThePuzzle.rotationEnabled) {
						this.GoalRotatePuzzle3.ObtainedGoal ();
					}
				}
			}
		}
		// CheckGoals runs after the counters above are raised, so this completion already counts
		// toward progress goals.
		this.CheckGoals ();
	}
}

public class Goal
{
	public enum GOAL_PROGRESS
	{
		NONE,
		ALL,
		SPECIAL,
		NUM_COMPLETED_PUZZLES,
		NUM_COMPLETED_DAILY_PUZZLES,
		NUM_COMPLETED_SIZE,
		NUM_STARS
	}
	public string ID = "";
	public string TextID = "";
	public string GameservicesID = "";
	/// <summary>
	/// The only field saved and loaded; all others are rebuilt by the constructor.
	/// </summary>
	public bool Obtained;
	public int StarReward;
	public bool ShowProgress;
	public int GoalValue;
	public int GoalValue2;
	public GOAL_PROGRESS GoalProgress;
	public bool IsOnGameCenter;
	/// <summary>
	/// Not saved, so a goal that was already obtained, e.g. loaded from a save, is reported again
	/// once per run when ObtainedGoal is next called for it.
	/// </summary>
	private bool TempReported;
	public string Description = "";
	public GoalItem GoalItem;

	public Goal (string theID, string theTextID, string theGameservicesID, int theStarReward, bool theShowProgress, int theGoalValue, int theGoalValue2, GOAL_PROGRESS theGoalProgress, bool theIsOnGameCenter)
	{
		this.ID = theID;
		this.TextID = theTextID;
		this.GameservicesID = theGameservicesID;
		this.StarReward = theStarReward;
		this.ShowProgress = theShowProgress;
		this.GoalValue = theGoalValue;
		this.GoalValue2 = theGoalValue2;
		this.GoalProgress = theGoalProgress;
		this.IsOnGameCenter = theIsOnGameCenter;
	}

	/// <summary>
	/// The first time a goal is obtained, it shows a popup, reports the achievement at 100 and sets
	/// Obtained. Later calls only make the one-time report.
	/// </summary>
	public void ObtainedGoal ()
	{
		if (this.Obtained) {
			if (!this.TempReported) {
				KxGameSocial.Instance.ReportAchievement (this, 100);
				this.TempReported = true;
			}
			return;
		}
		// Outside SceneMain, or with no SceneMain instance, nothing happens and Obtained stays
		// false, so a later check can still award the goal.
		if (SceneManager.GetActiveScene ().name == "SceneMain" && SceneMain.Instance != null) {
			SceneMain.Instance.ThePopupMessageBehaviour.Show (Globals.textManager.GetText ("goal completed", "") + " " + this.GetDescription (), "star-list-on", false, false, this, 3f);
			KxGameSocial.Instance.ReportAchievement (this, 100);
			this.Obtained = true;
		}
	}

	/// <summary>
	/// Returns -1 for SPECIAL, NONE and ALL goals, and for a size goal whose GoalValue2 matches no
	/// case.
	/// </summary>
	public int GetGoalProgress ()
	{
		int result = -1;
		if (this.GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_PUZZLES) {
			result = Globals.goalManager.NumCompletedPuzzles;
		}
		if (this.GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_DAILY_PUZZLES) {
			result = Globals.goalManager.NumDailyExclusiveCompletedPuzzles;
		}
		if (this.GoalProgress == GOAL_PROGRESS.NUM_STARS) {
			result = Globals.options.StarsCount;
		}
		if (this.GoalProgress == GOAL_PROGRESS.NUM_COMPLETED_SIZE) {
			// GoalValue2 holds the puzzle's cell count, width squared. For example, 36 selects the
			// 6x6 counter.
			switch (this.GoalValue2) {
			case 4:
				result = Globals.goalManager.NumCompletedPuzzles2x2;
				break;
			case 9:
				result = Globals.goalManager.NumCompletedPuzzles3x3;
				break;
			case 16:
				result = Globals.goalManager.NumCompletedPuzzles4x4;
				break;
			case 25:
				result = Globals.goalManager.NumCompletedPuzzles5x5;
				break;
			case 36:
				result = Globals.goalManager.NumCompletedPuzzles6x6;
				break;
			case 64:
				result = Globals.goalManager.NumCompletedPuzzles8x8;
				break;
			case 100:
				result = Globals.goalManager.NumCompletedPuzzles10x10;
				break;
			case 169:
				result = Globals.goalManager.NumCompletedPuzzles13x13;
				break;
			case 256:
				result = Globals.goalManager.NumCompletedPuzzles16x16;
				break;
			case 400:
				result = Globals.goalManager.NumCompletedPuzzles20x20;
				break;
			}
		}
		return result;
	}

	public string GetDescription ()
	{
		// In the localized text, "#" becomes GoalValue and "%" becomes GoalValue2. For example,
		// completepuzzles2 puts 25 in place of "#".
		return Globals.textManager.GetText ("goal description " + this.TextID, "").Replace ("#", this.GoalValue.ToString ()).Replace ("%", this.GoalValue2.ToString ());
	}
	
	public void Save ()
	{
		NorvitiaSave.SetBool ("s.g." + this.ID, this.Obtained);
	}
	
	public void Load (NorvitiaSave.SaveType saveType)
	{
		this.Obtained = NorvitiaSave.GetBool ("s.g." + this.ID, false, saveType, NorvitiaSave.OverwriteWith.Highest);
	}
}
