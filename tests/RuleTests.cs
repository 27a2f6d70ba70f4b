/*
 * Checks two rules without a boot. Config reads dotted paths as typed values, including arrays and
 * nested configs, and merges updates key by key. AdManager shows an ad through the first
 * registered provider and fails a preload only when every provider fails.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Cydalor.Core.Ads;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests : GameTest {

	[Fact]
	public void ConfigReadsDottedTypedKeysAndMergesUpdates() {
		Config config = new Config(JSON.Parse("{\"A\":{\"S\":\"x\",\"B\":true,\"I\":3,\"F\":1.5,\"Ints\":[1,2],\"List\":[{\"I\":4}]}}") as JSONClass);
		Assert.Equal("x", config.Get<string>("A.S", null));
		Assert.True(config.Get("A.B", false));
		Assert.Equal(1.5f, config.Get("A.F", 0f));
		Assert.Equal(new int[] { 1, 2 }, config.Get<int[]>("A.Ints", null));
		Assert.Equal(4, config.Get<Config[]>("A.List", null)[0].Get("I", 0));
		Assert.Equal(3, config.Get<Config>("A", null).Get("I", 0));
		// A path that runs on through a string value finds nothing, so the default 7 is returned.
		Assert.Equal(7, config.Get("A.S.I", 7));

		// The merge overwrites I, adds New and keeps S.
		config.ApplyUpdatedConfig(new Config(JSON.Parse("{\"A\":{\"I\":5,\"New\":1}}") as JSONClass));
		Assert.Equal(5, config.Get("A.I", 0));
		Assert.Equal(1, config.Get("A.New", 0));
		Assert.Equal("x", config.Get<string>("A.S", null));
	}

	/// <summary>
	/// Its preload result follows preloaded; a show counts itself and closes at once without a
	/// reward.
	/// </summary>
	private class TestAdProvider : AdProvider {

		public bool preloaded;
		public int shown;

		public override void Init() {
			initCompleteDelegate(this);
		}

		public override bool IsAvailable() {
			return true;
		}

		public override bool IsPreloaded(string adType) {
			return preloaded;
		}

		public override void HandleAdPreloadRequest(string token, string adType, Dictionary<string, object> adRequestParams) {
			if (preloaded) adPreloadSucceededDelegate(token); else adPreloadFailedDelegate(token);
		}

		public override void HandleAdRequest(string token, string adType, Dictionary<string, object> adRequestParams) {
			shown++;
			adClosedDelegate(token, false, adRequestParams);
		}
	}

	[Fact]
	public void AdManagerPrefersTheFirstProviderAndFailsAPreloadOnlyWhenAllFail() {
		// Reset is called here directly, as this test never calls Start.
		Engine.Reset();
		TestAdProvider first = new TestAdProvider();
		TestAdProvider second = new TestAdProvider { preloaded = true };
		AdManager.Main.RegisterAdProvider(first, "first");
		AdManager.Main.RegisterAdProvider(second, "second");
		AdManager.Main.Init(() => {}, () => {});
		int preloads = 0, failures = 0;
		// The first provider fails but the second succeeds, so the preload counts as a success.
		AdManager.Main.PreloadAd("Interstitial", () => preloads++, () => failures++);
		Assert.Equal(1, preloads);
		Assert.Equal(0, failures);

		second.preloaded = false;
		// With both failing, the failure callback runs once, not once per provider.
		AdManager.Main.PreloadAd("Interstitial", () => preloads++, () => failures++);
		Assert.Equal(1, preloads);
		Assert.Equal(1, failures);

		// With both able to show, only the first registered provider shows the ad.
		first.preloaded = second.preloaded = true;
		AdManager.Main.ShowAd("Interstitial", null, (rewarded, p) => {}, () => {});
		Assert.Equal(1, first.shown);
		Assert.Equal(0, second.shown);
	}
}
