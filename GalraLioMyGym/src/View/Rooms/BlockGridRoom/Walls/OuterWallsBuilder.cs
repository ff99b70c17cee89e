/*
 * Builds and updates a room's outer walls from which blocks are unlocked. It paints wall sectors
 * with the same stage, commit and revert scheme as floor painting. BuildWalls computes the new
 * border set, removes parts whose borders vanished and spawns prefabs only for new borders, then
 * keeps the set for the next call. Each spawned part adds its child WallSector components to
 * Sectors and takes sprites from its block, and preset sectors placed in the scene are painted per
 * block as well. Selection moves a border found lazily on the UI canvas onto the chosen sector.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Selections;
using GalraLio.Shared;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityToolbag;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class OuterWallsBuilder : IOuterWallsBuilder
    {
        /// <summary>
        /// These three are assigned from outside and read by BuildWallsInSector.
        /// </summary>
        public WallPrefab[] Prefabs { get; set; }
        public BorderSectorInfo[] ForbiddenSectors { get; set; }
        public PresetWallSector[] Presets { get; set; }

        /// <summary>
        /// Child sectors of all spawned parts; RemoveWalls takes a part's sectors out again.
        /// </summary>
        public List<WallSector> Sectors { get; } = new List<WallSector>();
        public WallSector SelectedSector { get; private set; }

        private readonly Canvas uiCanvas;
        private WallSelectionBorder selection;
        private GameObject wallsParent;
        /// <summary>
        /// Spawned parts, matched by their BorderSector when their border disappears.
        /// </summary>
        private readonly List<WallPart> walls = new List<WallPart>();
        /// <summary>
        /// Border set from the previous BuildWalls call, diffed against the new one.
        /// </summary>
        private List<BorderSector> allBorders = new List<BorderSector>();
        private readonly List<WallPaintStep> stage = new List<WallPaintStep>();

        public OuterWallsBuilder(Canvas uiCanvas)
        {
            this.uiCanvas = uiCanvas;
        }

        public void Paint(WallSector sector, Identifiable<Sprite> sprite, bool animate, bool addToStage)
        {
            // Painting the sprite already shown does nothing and stages nothing.
            if (sector.Sprite == sprite.Thing)
            {
                return;
            }
            if (addToStage)
            {
                // The step stores the sprite before the change so Revert can restore it.
                stage.Add(new WallPaintStep(sector, sector.Sprite, sprite));
            }
            sector.Sprite = sprite.Thing;

            if (animate)
            {
                // Punches scale by a tenth of the current scale over 0.35 seconds.
                sector.transform.DOPunchScale(sector.transform.localScale * 0.1f, 0.35f).SetEase(Ease.OutExpo);
            }
        }

        public void Select(WallSector sector)
        {
            if (selection == null)
            {
                selection = uiCanvas.GetComponentInChildren<WallSelectionBorder>(true);
            }
            if (sector == null)
            {
                selection.IsVisible = false;
                SelectedSector = null;
            }
            else
            {
                if (!selection.IsVisible)
                {
                    selection.IsVisible = true;
                }
                selection.transform.position = sector.transform.position;
                selection.transform.rotation = sector.transform.rotation;
                SelectedSector = sector;
            }
        }

        public void Deselect()
        {
            Select(null);
        }

        public void Revert()
        {
            // Undoes newest first, skipping steps whose previous sprite was null, and stages
            // nothing while doing so.
            foreach (var step in stage.Where(step => step.From != null).Reverse())
            {
                Paint(step.Sector, new Identifiable<Sprite>(step.From), false, false);
            }
            stage.Clear();
        }

        public List<WallPaintStep> Commit()
        {
            var willBeDone = stage.ToList();
            stage.Clear();
            return willBeDone;
        }

        public void BuildWalls(Transform root, List<BlockRuntimeData> blocks, bool animate)
        {
            // Each call makes a fresh Walls object, and only parts spawned in this call go under
            // it.
            wallsParent = new GameObject("Walls");
            wallsParent.transform.SetParent(root, false);

            // Grid size comes from the first block, and First throws on an empty list.
            var size = blocks.First().RoomConductor.RoomSetupDataInfo.maxSizeInBlocks;
            var unlockedBlocks = new bool[size.x, size.y];
            for (var i = 0; i < size.x; i++)
            {
                for (var j = 0; j < size.y; j++)
                {
                    // Each cell looks up its block by coordinates, and First throws if a cell has
                    // none.
                    unlockedBlocks[i, j] = blocks.First(data => data.blockCoords == new RoomCoordinates(i, j)).unlocked;
                }
            }
            var newBorders = new BorderBuilder().Create(unlockedBlocks);

            // Diffing against the previous set means unchanged borders keep their spawned parts
            // and current sprites; only vanished borders are removed.
            var wallsToRemove = allBorders.Where(sector => !newBorders.Contains(sector)).ToList();
            RemoveWalls(wallsToRemove, animate);

            // Only borders absent from the previous set are spawned.
            var wallsToAdd = newBorders.Where(sector => !allBorders.Contains(sector)).ToList();
            foreach (var block in blocks)
            {
                BuildWallsInSector(block, wallsToAdd, animate);
            }
            
            // Stored after spawning, so the next call diffs against this set.
            allBorders = newBorders;
        }

        public void BuildWallsInSector(BlockRuntimeData block, List<BorderSector> wallsToAdd, bool animate)
        {
            // Keeps only the new borders positioned on this block.
            var wallsOnSector = wallsToAdd.Where(sector => sector.Position.EqualTo(block.blockCoords)).ToList();
            foreach (var sector in wallsOnSector)
            {
                var prefab = Prefabs.FirstOrDefault(wallPrefab => wallPrefab.border == sector.Type).prefab;
                // Borders whose prefab is null, or that match a forbidden entry, spawn nothing,
                // and RemoveWalls later finds no part for them.
                if (prefab == null)
                {
                    continue;
                }
                if (ForbiddenSectors.Any(info => info.EqualsTo(sector)))
                {
                    continue;
                }
                var wall = Object.Instantiate(prefab);
                wall.name = $"({block.blockCoords}) {sector.Type} ({sector.Rotation})";
                wall.gameObject.SetNoSaveFlags(true);
                wall.transform.SetParent(wallsParent.transform, false);
                // Rotation counts quarter turns about Y: value 3 gives 270 degrees and 4 wraps to
                // 0.
                wall.transform.localRotation = Quaternion.AngleAxis((int) sector.Rotation * 90 % 360, Vector3.up);
                wall.transform.localPosition = block.LocalPos;
                wall.Sector = sector;
                walls.Add(wall);
                
                if (animate)
                {
                    // Rises from one unit below its placed position.
                    wall.transform.DOMoveY(-1, 0.3f).From(true).SetEase(Ease.OutSine);
                }

                // Sprites loaded from the block are painted without staging, so Revert never
                // undoes them.
                foreach (var childRenderer in wall.GetComponentsInChildren<WallSector>())
                {
                    childRenderer.InitWith(sector);
                    Sectors.Add(childRenderer);
                    if (block.Block != null)
                    {
                        var childSprite = block.Block.GetWallSprite(childRenderer);
                        if (childSprite != null)
                        {
                            Paint(childRenderer, new Identifiable<Sprite>(childSprite), animate, false);
                        }
                    }
                }
                
                if (sector.Type == BorderType.Full)
                {
                    // The seed repeats the window choice across rebuilds: block (2,3) at rotation
                    // 1 seeds 2031, and about one full wall in four loses its window. It also
                    // reseeds Unity's shared Random state.
                    Random.InitState(block.blockCoords.x * 1000 + block.blockCoords.y * 10 + (int)sector.Rotation);
                    if (Random.value < 0.25f)
                    {
                        wall.transform.FindDeepChild("Window")?.gameObject.SetActive(false);
                    }
                }
            }
            if (block.Block == null)
            {
                return;
            }
            // Presets are repainted on every call for each block that has a Block, whether or not
            // its walls changed.
            var presets = Presets.Where(sector => sector.Id.RoomBlock == block.blockCoords);
            foreach (var preset in presets)
            {
                var sprite = block.Block.GetWallSprite(preset);
                Paint(preset, new Identifiable<Sprite>(sprite), animate, false);
            }
        }

        private void RemoveWalls(List<BorderSector> wallsToRemove, bool animate)
        {
            foreach (var sector in wallsToRemove)
            {
                // Sectors skipped at build time as forbidden or prefab-less have no spawned part
                // and are passed over.
                var wall = walls.FirstOrDefault(part => part.Sector == sector);
                if (wall == null)
                {
                    continue;
                }
                walls.Remove(wall);

                if (animate)
                {
                    // Drops one unit relative to its position over 0.9 seconds, then is destroyed.
                    wall.transform.DOMoveY(-1, 0.9f).SetRelative().OnComplete(() => Object.Destroy(wall.gameObject));
                }
                else
                {
                    Object.Destroy(wall.gameObject);
                }

                // Its sectors leave Sectors at once, even while the part is still sinking.
                foreach (var renderer in wall.GetComponentsInChildren<WallSector>())
                {
                    Sectors.Remove(renderer);
                }
            }
        }
    }

    /// <summary>
    /// One staged wall change: the sector, its sprite before the change and the sprite applied.
    /// </summary>
    public class WallPaintStep
    {
        public readonly WallSector Sector;
        public readonly Sprite From;
        public readonly Identifiable<Sprite> To;

        public WallPaintStep(WallSector sector, Sprite from, Identifiable<Sprite> to)
        {
            Sector = sector;
            From = from;
            To = to;
        }
    }
}
