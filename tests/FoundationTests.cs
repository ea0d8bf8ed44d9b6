/*
 * Checks small helpers without booting a game: the Messenger tables, spline interpolation,
 * MatchStat round-trips, week arithmetic, TinyXmlReader, weighted random picks and ObjectPool.
 * Dispose runs Player.Reset after every test.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class FoundationTests : IDisposable {
	public void Dispose() { Player.Reset(); }

	[Fact]
	public void MessengerKeepsOneTableForEachArgumentCount() {
		int none = 0, one = 0, two = 0;
		Callback a = () => none++;
		Callback<int> b = n => one += n;
		Callback<int, string> c = (n, s) => two += n + s.Length;
		// One event name is registered at three arities, and each Messenger type keeps its own
		// table, so an invoke reaches only the listeners of its own arity.
		Messenger.AddListener("FoundationEvent", a);
		Messenger<int>.AddListener("FoundationEvent", b);
		Messenger<int, string>.AddListener("FoundationEvent", c);
		Messenger.Invoke("FoundationEvent");
		Messenger<int>.Invoke("FoundationEvent", 5);
		Messenger<int, string>.Invoke("FoundationEvent", 1, "ab");
		// One call, 5 added, and 1 plus the length of "ab" gives 3.
		Assert.Equal((1, 5, 3), (none, one, two));

		Messenger<int>.RemoveListener("FoundationEvent", b);
		Messenger<int>.Invoke("FoundationEvent", 5);
		Messenger.Invoke("FoundationEvent");
		Assert.Equal((2, 5), (none, one));
		// Removed so that later invokes of this name meet none of these delegates.
		Messenger.RemoveListener("FoundationEvent", a);
		Messenger<int, string>.RemoveListener("FoundationEvent", c);
	}

	[Fact]
	public void ASplineAtConstantSpeedEndsOnItsLastSectionsEnd() {
		Vector3[] pts = { new Vector3(-1f, 0f, 0f), Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };
		// t = 1 lands on pts[3], the end of the last section, not on pts[4].
		Assert.Equal(new Vector3(2f, 0f, 0f), CRSpline.InterpConstantSpeed(pts, 1f));
	}

	[Fact]
	public void AMatchStatSavedBeforeItsTimestampLoadsBack() {
		MatchStat stat = MatchStat.CreateEmpty();
		stat.finalScore = 120;
		MatchStat loaded = MatchStat.CreateFromHashtable(stat.GetHashtable());
		// timestamp was never set, so it comes back as null.
		Assert.Equal((120, null), (loaded.finalScore, loaded.timestamp));
	}

	[Fact]
	public void WeeksAcrossTheYearsEnd() {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Thursday 1 January 2026 lies before the first full week starting on a Monday.
		Assert.Equal(52, new DateTime(2026, 1, 1).WeekNumber());
		Assert.Equal(1, new DateTime(2026, 1, 5).WeekNumber());
		// The time of day is dropped: Thursday at 15:00 maps to midnight on Monday 29 December.
		Assert.Equal(new DateTime(2025, 12, 29), new DateTime(2026, 1, 1, 15, 0, 0).StartOfWeek(DayOfWeek.Monday));
		// Sunday 4 January still belongs to the week that began on Monday 29 December.
		Assert.Equal(new DateTime(2025, 12, 29), new DateTime(2026, 1, 4).StartOfWeek(DayOfWeek.Monday));
	}

	[Fact]
	public void TinyXmlReaderReadsTagsContentAndTheClosingTag() {
		TinyXmlReader reader = new TinyXmlReader("<item id=\"1\"><name> Red </name><size>3</size></item>");
		Assert.True(reader.Read("item"));
		Assert.Equal("item", reader.tagName);
		Assert.True(reader.Read("item"));
		// Content comes back trimmed: " Red " reads as "Red".
		Assert.Equal(("name", "Red", true), (reader.tagName, reader.content, reader.isOpeningTag));
		Assert.True(reader.Read("item"));
		Assert.Equal(("name", false), (reader.tagName, reader.isOpeningTag));
		Assert.True(reader.Read("item"));
		Assert.Equal(("size", "3"), (reader.tagName, reader.content));
		// This read reaches </size>; the next one meets </item>, the tag passed to Read, and
		// returns false.
		Assert.True(reader.Read("item"));
		Assert.False(reader.Read("item"));
	}

	[Fact]
	public void RandomizeMachinePicksFollowTheWeights() {
		RandomizeMachine machine = new RandomizeMachine();
		// Weights of 1, 3 and 0 give "rare" a quarter of the picks, about 1000 in 4000; the range
		// allows 150 either way, and the weight-0 object is never picked.
		machine.AddRandomObject("rare", 1f);
		machine.AddRandomObject("common", 3f);
		machine.AddRandomObject("never", 0f);
		int rare = 0;
		for (int i = 0; i < 4000; i++) {
			object pick = machine.GetRandomObject();
			Assert.NotEqual("never", pick);
			if ((string)pick == "rare") rare++;
		}
		Assert.InRange(rare, 850, 1150);
		machine.ChangeObjectProbability("rare", 0f);
		Assert.Equal("common", machine.GetRandomObject());
	}

	[Fact]
	public void ObjectPoolHandsOutAReturnedObjectAgain() {
		GameObject prefab = new GameObject("Bullet");
		ObjectPool pool = new GameObject("Pool").AddComponent<ObjectPool>();
		pool.Prefab = prefab;
		// The pool is empty, so this is a new copy of the prefab, placed at the given position.
		GameObject first = pool.Instantiate(new Vector3(1, 2, 0), Quaternion.identity);
		Assert.NotSame(prefab, first);
		Assert.Equal(new Vector3(1, 2, 0), first.transform.position);
		// Recycling deactivates the object and keeps it, so Count becomes 1.
		pool.Recycle(first);
		Assert.False(first.activeSelf);
		Assert.Equal(1, pool.Count);
		// The kept object comes back active and moved, which leaves the pool empty.
		GameObject again = pool.Instantiate(new Vector3(3, 0, 0), Quaternion.identity);
		Assert.Same(first, again);
		Assert.True(again.activeInHierarchy);
		Assert.Equal(new Vector3(3, 0, 0), again.transform.position);
		Assert.Equal(0, pool.Count);
	}
}
