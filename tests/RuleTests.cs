/*
 * Tests of the rules under a run: how a ground piece gets and loses hit points, how Underground's
 * ray cast crosses from one cell to the next, how GroundPool reuses pieces, and how the lava
 * follows the digger. Each test starts a fresh session and then calls these objects directly
 * rather than through taps.
 */
using System.Collections.Generic;
using System.Linq;
using DalmeBex;
using Digger;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace DiggerTests
{
    /// <summary>The rules under a run: ground pieces, their pool, and the lava.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Collects the rigid pieces in a size by size box around the digger's centre and casts
        /// each owner to Ground. An owner of any other type makes the cast throw.
        /// </summary>
        static List<Ground> GroundsAround(Digger.Digger digger, float size)
        {
            var underground = Object.FindObjectOfType<Underground>();
            return underground.GetRigidList(digger.GetCenter(), new Vector2(size, size), digger.transform)
                .Select(r => (Ground)r._owner).ToList();
        }

        [Fact]
        public void GroundHpComesFromDepthAndOnlyOnDamageDestroys()
        {
            var player = TestSession.StartAgain();
            player.Tap("startToPlay");
            var digger = Game.Instance.Digger;
            var grounds = GroundsAround(digger, 12);
            var soil = grounds.First(g => g._type == EGroundType.Soil);
            // A soil piece's hit points equal the soil HP for its world position.
            Assert.Equal(Game.Instance.GetSoilHP(soil._rigid.GetWorldPosition()), soil._hp);
            // A probe 0.3 off the cell centre in both axes, with a 0.5 box, must still find the
            // same piece.
            var cornerOfTheCell = soil._rigid.GetWorldPosition() + new Vector3(0.3f, 0.3f, 0);
            Assert.Contains(soil._rigid, Object.FindObjectOfType<Underground>()
                .GetRigidList(cornerOfTheCell, new Vector2(0.5f, 0.5f), new GameObject("probe").transform));

            var worn = grounds.Where(g => g._type == EGroundType.Soil).Skip(1).First();
            var renderer = worn.Visual.GetComponentInChildren<Renderer>(true);
            Color good = renderer.material.color;
            // Collision damage of half the HP returns false and changes the tint. Damage equal to
            // the HP returns true, yet the piece stays visible.
            Assert.False(worn.OnCollisionDamage(worn._hp * 0.5f));
            Assert.NotEqual(good, renderer.material.color);
            Assert.True(worn.OnCollisionDamage(worn._hp));
            Assert.True(worn.Visual.activeSelf);

            // OnDamage above the HP returns true, hides the visual, and drops the piece from the
            // lookup.
            Assert.True(soil.OnDamage(soil._hp + 1));
            Assert.False(soil.Visual.activeSelf);
            Assert.DoesNotContain(soil, GroundsAround(digger, 12));
        }

        [Fact]
        public void RayGoesOnIntoTheNextGridFromWhereItLeftTheFirst()
        {
            var player = TestSession.StartAgain();
            player.Tap("startToPlay");
            player.Wait(15);
            var underground = Object.FindObjectOfType<Underground>();
            var down = new Vector3(0, -1, 0);
            // A ray of length 0 returns the piece at its start point. This clears the two cells at
            // y -19.5 so that the slanted ray starts in open space.
            foreach (var cell in new[] { new Vector3(5, -19.5f, 0), new Vector3(6, -19.5f, 0) })
            {
                var block = underground.RayCast(cell, down, 0).ground;
                if (block != null) block.OnDamage(block._hp + 1);
            }
            var below = underground.RayCast(new Vector3(5, -20.5f, 0), down, 0).ground;
            var along = underground.RayCast(new Vector3(6, -20.5f, 0), down, 0).ground;
            Assert.NotNull(below);
            Assert.NotNull(along);

            // Falling 0.5 to the cell boundary at y -20 takes 0.5/0.6 of the direction, which
            // moves x by 0.8 × 0.833 = 2/3. The hit at x 5.667 lies in the cell centred on 6, not
            // the one below the start.
            var hit = underground.RayCast(new Vector3(5, -19.5f, 0), new Vector3(0.8f, -0.6f, 0), 3);
            Assert.Same(along, hit.ground);
            Assert.Equal(5 + 2f / 3, hit.position.x, 3);
            Assert.Equal(-20f, hit.position.y, 3);

            var aboveTheGround = new Vector3(5, 100, 0);
            Assert.Null(underground.RayCast(aboveTheGround, down, 3).ground);
        }

        [Fact]
        public void PoolHandsBackAnIdlePieceBeforeMakingOne()
        {
            TestSession.StartAgain();
            var prefab = new GameObject("soil");
            var pool = new GroundPool();
            pool.AddPrefab(EGroundType.Soil, new List<GameObject> { prefab });
            pool.Init();
            var first = pool.Create(EGroundType.Soil, false);
            // Destroying the same piece twice still queues it once. The next Create hands it back,
            // and the one after makes a new piece.
            pool.Destroy(first);
            pool.Destroy(first);
            Assert.Same(first, pool.Create(EGroundType.Soil, false));
            Assert.NotSame(first, pool.Create(EGroundType.Soil, false));
        }

        [Fact]
        public void LavaSinksAfterTheDiggerAndARevivePushesItBack()
        {
            var player = TestSession.StartAgain();
            player.Tap("startToPlay");
            var digger = Game.Instance.Digger;
            // The gap is the lava's height minus the digger's top edge, taken as its world centre
            // plus half its height.
            System.Func<float> gap = () => Lava.Instance.transform.position.y
                - (digger.transform.TransformPoint(digger.GetCenter()).y + digger.GetSize().y / 2);
            float start = Lava.Instance.transform.position.y;
            player.Wait(2);
            Assert.True(Lava.Instance.transform.position.y < start);

            // A revive places the lava 15 units above the digger's top and empties the radar
            // slider.
            Lava.Instance.OnRevive(digger);
            Assert.Equal(15f, gap(), 3);
            Assert.Equal(0f, GameObject.Find("lavaRadar").GetComponent<UnityEngine.UI.Slider>().value);
        }
    }
}
