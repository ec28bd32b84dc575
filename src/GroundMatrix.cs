/*
 * Manages four GroundGrid blocks that follow the camera, keeping the block that contains the
 * camera in slot 0. Each frame FrustumCull swaps the camera's block into slot 0 and places idle
 * blocks beside and below it. It then generates tiles for blocks that overlap the view and resets
 * blocks that have left it. GetRigidList merges hits from every generated block. RayCast walks the
 * starting block and hands the ray off once to a neighbouring block when it leaves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Digger
{
    /// <summary>
    /// has multiple groundgrids, display according to frustum
    /// </summary>
    class GroundMatrix
    {
        /// <summary>
        /// Slots 1 to 3 are reused as neighbours; FrustumCull never resets slot 0.
        /// </summary>
        private GroundGrid[] _gridtable = new GroundGrid[4];
        float _size;

        public void Init(GroundPool pool, Underground underground, GameObject[] background)
        {
            for (int i = 0; i < _gridtable.Length; ++i)
            {
                _gridtable[i] = new GroundGrid();
                _gridtable[i].Init(pool, underground, background[i]);
            }
        }

		public void Reset()
		{
			for (int i = 0; i < _gridtable.Length; ++i)
			{
				_gridtable[i].Reset ();
			}
		}
        public void Generate(float x, float y, float width, float height, float size)
        {
            // Only slot 0 gets tiles at start; the size is kept so FrustumCull can lay out
            // neighbours of the same cell size.
            _gridtable[0].Generate(x, y, width, height, size);
            _size = size;
        }

		List<Rigid> _rigidList = new List<Rigid>();

        public void FrustumCull(Camera camera)
        {
			// A result of -1 leaves the slots as they are, and a match in slot 0 needs no swap.
			int cameraInside = FindInside(camera.transform.position);
			if (cameraInside > 0) {
				GroundGrid temp = _gridtable[cameraInside];
				_gridtable [cameraInside] = _gridtable [0];
				_gridtable [0] = temp;
			}

			// The view box is the orthographic half-height plus one unit of margin, doubled, with
			// width set by the screen aspect; size 5 on a 16:9 screen gives about 12 by 21.3.
			float height = (camera.orthographicSize + 1) * 2;
			float width = (float)Screen.width / Screen.height * height;
			AxisAlignRigid cameraRigid = new AxisAlignRigid ();
			cameraRigid._width = width;
			cameraRigid._height = height;
			cameraRigid._x = camera.transform.position.x;
			cameraRigid._y = camera.transform.position.y;
			cameraRigid.Init ();

			var gridTransform = _gridtable [0].GetTransform ();
			var rootRigid = _gridtable [0].GetRootRigid ();
			// Slots claimed during this frame, so no two neighbour positions get the same block.
			List<int> usedGrids = new List<int> ();
			// Only the side the camera leans toward is prepared, plus the block below and the
			// diagonal between them; nothing is prepared above.
			if (cameraRigid._x > rootRigid._x) 
			{
				// right
				int i = FindGridGeneratedInPosition(gridTransform.position.x + rootRigid._width, gridTransform.position.y);
				// A negative index means no generated block sits there yet; Pregenerate only
				// places an idle block and creates no tiles.
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x + rootRigid._width , gridTransform.position.y, rootRigid._width, rootRigid._height, _size, usedGrids);
				}
					
				// bottom right
				i = FindGridGeneratedInPosition(gridTransform.position.x + rootRigid._width , gridTransform.position.y - rootRigid._height);
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x + rootRigid._width , gridTransform.position.y - rootRigid._height, rootRigid._width, rootRigid._height, _size, usedGrids);
				}

				// bottom
				i = FindGridGeneratedInPosition(gridTransform.position.x, gridTransform.position.y - rootRigid._height);
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x, gridTransform.position.y - rootRigid._height, rootRigid._width, rootRigid._height, _size, usedGrids);
				}
			} 
			else 
			{
				// left
				int i = FindGridGeneratedInPosition(gridTransform.position.x - rootRigid._width, gridTransform.position.y);
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x - rootRigid._width, gridTransform.position.y, rootRigid._width, rootRigid._height, _size, usedGrids);
				}

				// bottom left
				i = FindGridGeneratedInPosition(gridTransform.position.x - rootRigid._width , gridTransform.position.y - rootRigid._height);
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x - rootRigid._width , gridTransform.position.y - rootRigid._height, rootRigid._width, rootRigid._height, _size, usedGrids);
				}

				// bottom
				i = FindGridGeneratedInPosition(gridTransform.position.x, gridTransform.position.y - rootRigid._height);
				if (i < 0) 
				{
					PregnerateUnusedGrid (gridTransform.position.x, gridTransform.position.y - rootRigid._height, rootRigid._width, rootRigid._height, _size, usedGrids);
				}
			}

			// Slot 0 is skipped here. Other slots gain tiles when their box overlaps the view and
			// return them to the pool when it no longer does.
			for (int i = 1; i < _gridtable.Length; ++i) 
			{
				GroundGrid grid = _gridtable [i];
				RigidCollisionData cd = Rigid.AxisAlignDetect (grid.GetRootRigid(), cameraRigid);
				if (cd._collided) 
				{
					if (!grid.Generated) 
					{
						grid.Generate ();
					}
				} 
				else 
				{
					if (grid.Generated) 
					{
						grid.Reset ();
					}
				}
			}
        }

		/// <summary>
		/// Matches a generated block in slots 1 to 3 by its top-left corner, within float
		/// tolerance; returns -1 if none matches.
		/// </summary>
		private int FindGridGeneratedInPosition(float x, float y)
		{
			for (int i = 1; i < _gridtable.Length; ++i) 
			{
				GroundGrid grid = _gridtable [i];
				if (grid.Generated) 
				{
					var transform = grid.GetTransform ();
					if (Mathf.Approximately (transform.position.x, x) && Mathf.Approximately (transform.position.y, y)) 
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the unused grid.
		/// </summary>
		private void PregnerateUnusedGrid(float x, float y, float width, float height, float size, List<int> usedList)
		{
			// Takes the first ungenerated slot from 1 to 3 not yet claimed this frame; if every
			// slot is busy, nothing is placed.
			for (int i = 1; i < _gridtable.Length; ++i) 
			{
				GroundGrid grid = _gridtable [i];
				if (!grid.Generated && !usedList.Contains(i)) 
				{
					grid.Pregenerate (x, y, width, height, size);
					usedList.Add(i);
					return;
				}
			}
		}

		/// <summary>
		/// 找到一个包含当前position的GroundGrid, 如果不存在则返回-1
		/// </summary>
		public int FindInside(Vector3 position)
		{
			// Tests every slot's root box, generated or not, with edges included, and returns the
			// first match, so a point on a shared edge goes to the lower slot.
			for (int i = 0; i < _gridtable.Length; ++i) 
			{
				GroundGrid grid = _gridtable [i];
				Rigid rigid = grid.GetRootRigid ();
				Vector3 localPosition = rigid.WorldToLocal (position);
				if (localPosition.x >= - rigid._width / 2 &&
					localPosition.y >= - rigid._height / 2 &&
					localPosition.x <= rigid._width / 2 &&
					localPosition.y <= rigid._height / 2) 
				{
					return i;
				}
			}
			return -1;
		}
            
        public List<Rigid> GetRigidList(Vector3 center, Vector2 size, Transform transform)
        {
			_rigidList.Clear ();
            for(int i = 0; i < _gridtable.Length; ++i)
            {
                GroundGrid grid = _gridtable[i];
                if (grid.Generated)
                {
					// Each block hands back its own reused list, so its contents are copied here
					// rather than kept.
					_rigidList.AddRange (grid.GetRigidList (center, size, transform));
                }
            }
            return _rigidList;
        }

        public GroundGrid.RaycastResult RayCast(Vector3 position, Vector3 direction, float distance)
        {
            GroundGrid.RaycastResult result = new GroundGrid.RaycastResult();
            int inside = FindInside(position);
            // A start outside every block returns the start position with no ground and stats
            // Invalid.
            if (inside < 0)
            {
                result.position = position;
                return result;
            }
            var grid = _gridtable[inside];
            result = grid.RayCast(position, direction, distance);
            // A hit or spent distance ends the cast; otherwise the walk stopped at this block's
            // bound.
            if(result.ground != null || result.stats == GroundGrid.ERayCastStats.ReachedDistance)
            {
                return result;
            }
            // Measures, in world space from the original start, how far along the ray each outer
            // edge lies, to tell whether it leaves through a side or through the top or bottom.
            Rigid rigid = grid.GetRootRigid();
            Vector2 dirLocal = Vector2.zero;
            if (direction.x > 0)
            {
                dirLocal.x = Mathf.Abs(rigid._x + rigid._width / 2 - position.x);
            }
            else
            {
                dirLocal.x = Mathf.Abs(rigid._x - rigid._width / 2 - position.x);
            }

            if (direction.y > 0)
            {
                dirLocal.y = Mathf.Abs(rigid._y + rigid._height / 2 - position.y);
            }
            else
            {
                dirLocal.y = Mathf.Abs(rigid._y - rigid._height / 2 - position.y);
            }

            float xd = Mathf.Abs(dirLocal.x / direction.x);
            float yd = Mathf.Abs(dirLocal.y / direction.y);

            // A sideways exit continues in another generated block with the same root centre y but
            // a different x; otherwise it continues in one with the same x but a different y. The
            // first matching slot is used.
            if(xd < yd)
            {
                for(int i = 0; i < _gridtable.Length; ++i)
                {
                    GroundGrid nextGrid = _gridtable[i];
                    if (i != inside && nextGrid.Generated && Mathf.Approximately(nextGrid.GetRootRigid()._y, rigid._y) &&
                        !Mathf.Approximately(nextGrid.GetRootRigid()._x, rigid._x))
                    {
                        // Resumes where the first walk stopped, minus the straight-line distance
                        // already covered; only one hand-off happens.
                        result = nextGrid.RayCast(result.position, direction, distance - Vector3.Distance(position, result.position));
                        return result;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _gridtable.Length; ++i)
                {
                    GroundGrid nextGrid = _gridtable[i];
                    if (i != inside && nextGrid.Generated && !Mathf.Approximately(nextGrid.GetRootRigid()._y, rigid._y) && 
                        Mathf.Approximately(nextGrid.GetRootRigid()._x, rigid._x))
                    {
                        result = nextGrid.RayCast(result.position, direction, distance - Vector3.Distance(position, result.position));
                        return result;
                    }
                }
            }
            // No neighbour matched, so the bound result from the first block is returned.
            return result;
        }
    }
}
