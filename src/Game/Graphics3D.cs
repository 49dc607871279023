/*
 * Renders a first-person 3D view into a pixel buffer of short colours that is twice the character
 * grid in each direction, then packs each 2x2 block of pixels into one text character at a chosen
 * detail level. SetUp must run first because it allocates the pixel buffer, the per-column opaque
 * shard buffer and the 4096-slot alpha list. When Render3D is given a map, it clears the buffers
 * and draws the background. It then projects map nodes to a bearing and distance, and cuts faces
 * into one-pixel-wide vertical shards: opaque faces keep one winning shard per column, while
 * transparent faces are appended only if they lie in front of that column's opaque shard. Floor
 * and ceiling are sampled per pixel next, then opaque shards are painted, then transparent shards
 * are sorted and painted far to near, and finally the buffer is emitted. Camera, field of view,
 * fog, the alpha count and the recursion counter live in GameState and ProgramState, and this code
 * both reads and changes them.
 */
using System;

namespace Game
{
    class Graphics3D
    {
        /// <summary>
        /// Buffer size in pixels, their halves, and the character-cell offset at which the output
        /// is placed.
        /// </summary>
        static int screenWidth, screenHeight, midScreenX, midScreenY, offsetX, offsetY;
        /// <summary>
        /// Indexed [x, y]. TRANSPARENT_3D marks a pixel that nothing has drawn this frame.
        /// </summary>
        static short[,] screenBuffer;

        static readonly Random random = new Random();
        /// <summary>
        /// opaqueBuffer holds one shard per screen column. alphaBuffer is an append list whose used
        /// length is GameState.alphaShardIndex.
        /// </summary>
        static BufferedShard[] opaqueBuffer, alphaBuffer;

        /// <summary>
        /// Allocates the buffers for an sw by sh character area and resets the transparent shard
        /// count; calling it again replaces the previous buffers.
        /// </summary>
        public static void SetUp(int sw, int sh, int offX, int offY)
        {
            // Each character covers 2x2 pixels, so an 80 by 25 area gives a 160 by 50 buffer with
            // midScreenX 80 and midScreenY 25. Because screenHeight is always even, screenHeight -
            // (midScreenY + h) equals midScreenY - h, and the face code turns bottom edges back
            // into top rows with exactly this sum.
            screenWidth = sw * 2;
            screenHeight = sh * 2;
            screenBuffer = new short[screenWidth, screenHeight];
            midScreenX = screenWidth / 2;
            midScreenY = screenHeight / 2;
            offsetX = offX;
            offsetY = offY;

            // Sized by ProgramState.doubleScreenX, and the shard code bounds every drawX against
            // that same value rather than screenWidth.
            opaqueBuffer = new BufferedShard[ProgramState.doubleScreenX];
            alphaBuffer = new BufferedShard[4096];
            GameState.alphaShardIndex = 0;
        }

        /// <summary>
        /// Order matters here: transparent shards are tested against the finished opaque buffer,
        /// and floors are drawn before walls so that wall columns overwrite them. When geometry is
        /// null nothing happens, not even a clear.
        /// </summary>
        public static void Render3D(Map3D geometry, bool backgroundPlanet, int wallFogRange, int floorFogRange)
        {
            if (geometry != null)
            {
                ClearBuffers();

                var currentSystem = PlayerUtil.GetCurrentSystem();
                // The location counts as a planet unless its type is one of these three constants;
                // the flag is only passed to DrawBackground.
                var isPlanet = currentSystem.type != Constant.CIVILISATION
                    && currentSystem.type != Constant.ORBITAL_SERVICES
                    && currentSystem.type != Constant.SPACE_STATION;

                if (backgroundPlanet)
                {
                    SpaceDrawUtil.DrawBodyStars(currentSystem, PlayerUtil.GetCurrentEntity(currentSystem));
                    SpaceDrawUtil.DrawBackgroundPlanet();
                }
                else
                {
                    SpaceDrawUtil.DrawBackground(currentSystem, PlayerUtil.GetCurrentEntity(currentSystem), isPlanet);
                }

                var nodesCalculated = 0;

                // Caches the bearing, the screen offset factor and the distance on each node, so
                // faces that share a node reuse them.
                foreach (var node in geometry.nodes)
                {
                    if (node != null)
                    {
                        // Node coordinates are scaled by 4 into camera units, and node.y is scaled
                        // the same way where faces compute their vertical offset.
                        var nodeWorldX = node.x * 4;
                        var nodeWorldZ = node.z * 4;

                        // AngleTo3D measures the bearing relative to the camera heading, so a
                        // value near 0 or 360 means the node is straight ahead.
                        node.angleToNode = AngleTo3D(new Coordinates3D(nodeWorldX, nodeWorldZ));
                        // sin(180 + a) equals -sin(a). For a = 30 this gives -0.5.
                        node.horizontalScale = Math.Sin((180 + node.angleToNode) * Constant.DEGS_TO_RADS);

                        // Distance is measured in the X-Z plane only, so camera height plays no
                        // part.
                        var distance = Math.Sqrt((GameState.camera3dX - nodeWorldX) * (GameState.camera3dX - nodeWorldX) + (GameState.camera3dZ - nodeWorldZ) * (GameState.camera3dZ - nodeWorldZ));
                        node.distance = distance * Math.Cos(node.horizontalScale);
                    }

                    // The counter also rises for null slots, so only the first lastNode slots are
                    // examined. At least one slot is visited even when lastNode is 0 or less.
                    if (++nodesCalculated >= geometry.lastNode)
                    {
                        break;
                    }
                }

                // The opaque pass is capped at the first lastFace slots in the same way as the
                // node pass.
                var facesDrawn = 0;
                foreach (var face in geometry.faces)
                {
                    if (face != null && !face.isTransparent)
                    {
                        // A nodeIndexB of -1 marks a single-node face, which is drawn as an
                        // upright billboard centred on its node.
                        if (face.nodeIndexB == -1)
                        {
                            var node = geometry.nodes[face.nodeIndexA];

                            // This equals midScreenX + sin(angle) * doubleFov, so the angle of 30
                            // above lands at midScreenX + 0.5 * doubleFov, right of centre.
                            var nodeScreenX = (int)(midScreenX - node.horizontalScale * GameState.doubleFov);

                            var angleToNode = MathsUtil.WrapValue(node.angleToNode);

                            // The face is visible only when the angle is within fovOverlap of
                            // straight ahead. Both windows are tested so that either side of the
                            // 0/360 seam passes.
                            if ((angleToNode > -GameState.fovOverlap && angleToNode < GameState.fovOverlap) || (angleToNode > 360 - GameState.fovOverlap && angleToNode < 360 + GameState.fovOverlap))
                            {
                                // Half-width and half-height both shrink as distance grows. The
                                // top row is midScreenY - 2 * height, so a height of 12 with
                                // midScreenY 50 puts the top at row 26.
                                var width = Math.Cos(node.horizontalScale) * (GameState.doubleFov * GameState.fov / node.distance / 30);
                                var height = 2 * GameState.fov / node.distance;

                                // The bottom value passed here becomes the same top row again
                                // inside AddFaceToOpaqueBuffer, so the billboard turns into a
                                // level span of shards from nodeScreenX - width to nodeScreenX +
                                // width.
                                AddFaceToOpaqueBuffer
                                (
                                    face.textureIndex,
                                    (int)(nodeScreenX - width),
                                    (int)(midScreenY - height * 2),
                                    (int)(nodeScreenX + width),
                                    (int)(midScreenY + height * 2),
                                    (int)((node.y * 4 - GameState.camera3dY) * 2)
                                );
                            }
                        }
                        else
                        {
                            var nodeA = geometry.nodes[face.nodeIndexA];
                            var nodeB = geometry.nodes[face.nodeIndexB];

                            var nodeAX = (int)(midScreenX - nodeA.horizontalScale * GameState.doubleFov);
                            var nodeBX = (int)(midScreenX - nodeB.horizontalScale * GameState.doubleFov);

                            // A face is drawn only when its A end lies left of its B end on
                            // screen, so two-node faces show from one side only and edge-on faces
                            // are skipped.
                            if (nodeAX < nodeBX)
                            {
                                var angleToNodeA = nodeA.angleToNode;
                                var angleToNodeB = nodeB.angleToNode;
                                // Both angles are first moved to the same side of the 0/360 seam.
                                // With A = 350 and B = 10, B becomes 370 and the mean is 360
                                // rather than 180.
                                if (angleToNodeA < angleToNodeB - 180)
                                {
                                    angleToNodeA += 360;
                                }

                                if (angleToNodeB < angleToNodeA - 180)
                                {
                                    angleToNodeB += 360;
                                }

                                var angleToNode = MathsUtil.WrapValue((angleToNodeA + angleToNodeB) / 2);

                                if ((angleToNode > -GameState.fovOverlap && angleToNode < GameState.fovOverlap) || (angleToNode > 360 - GameState.fovOverlap && angleToNode < 360 + GameState.fovOverlap))
                                {
                                    // Each end gets its own height so the top edge slopes from A
                                    // to B; the vertical offset comes from node A alone.
                                    double heightA = 2 * GameState.fov / nodeA.distance;
                                    double heightB = 2 * GameState.fov / nodeB.distance;

                                    AddFaceToOpaqueBuffer
                                    (
                                        face.textureIndex,
                                        nodeAX,
                                        (int)(midScreenY - heightA * 2),
                                        nodeBX,
                                        (int)(midScreenY + heightB * 2),
                                        (int)((nodeA.y * 4 - GameState.camera3dY) * 2)
                                    );
                                }
                            }
                        }
                    }

                    if (++facesDrawn >= geometry.lastFace)
                    {
                        break;
                    }
                }

                // Uses the same projection as the opaque pass but sends shards to the alpha list.
                // This loop has no lastFace cap and walks the whole faces array.
                foreach (var face in geometry.faces)
                {
                    if (face != null && face.isTransparent)
                    {
                        if (face.nodeIndexB == -1)
                        {
                            var node = geometry.nodes[face.nodeIndexA];

                            var nodeScreenX = (int)(midScreenX - node.horizontalScale * GameState.doubleFov);

                            var angleToNode = MathsUtil.WrapValue(node.angleToNode);

                            if ((angleToNode > -GameState.fovOverlap && angleToNode < GameState.fovOverlap) || (angleToNode > 360 - GameState.fovOverlap && angleToNode < 360 + GameState.fovOverlap))
                            {
                                var width = Math.Cos(node.horizontalScale) * (GameState.doubleFov * GameState.fov / node.distance / 30);
                                var height = 2 * GameState.fov / node.distance;

                                AddFaceToAlphaBuffer
                                (
                                    face.textureIndex,
                                    (int)(nodeScreenX - width),
                                    (int)(midScreenY - height * 2),
                                    (int)(nodeScreenX + width),
                                    (int)(midScreenY + height * 2),
                                    (int)((node.y * 4 - GameState.camera3dY) * 2)
                                );
                            }
                        }
                        else
                        {
                            var nodeA = geometry.nodes[face.nodeIndexA];
                            var nodeB = geometry.nodes[face.nodeIndexB];

                            var nodeAX = (int)(midScreenX - nodeA.horizontalScale * GameState.doubleFov);
                            var nodeBX = (int)(midScreenX - nodeB.horizontalScale * GameState.doubleFov);

                            if (nodeAX < nodeBX)
                            {
                                var angleToNodeA = nodeA.angleToNode;
                                var angleToNodeB = nodeB.angleToNode;
                                if (angleToNodeA < angleToNodeB - 180)
                                {
                                    angleToNodeA += 360;
                                }

                                if (angleToNodeB < angleToNodeA - 180)
                                {
                                    angleToNodeB += 360;
                                }

                                var angleToNode = MathsUtil.WrapValue((angleToNodeA + angleToNodeB) / 2);

                                if ((angleToNode > -GameState.fovOverlap && angleToNode < GameState.fovOverlap) || (angleToNode > 360 - GameState.fovOverlap && angleToNode < 360 + GameState.fovOverlap))
                                {
                                    double heightA = 2 * GameState.fov / nodeA.distance;
                                    double heightB = 2 * GameState.fov / nodeB.distance;

                                    AddFaceToAlphaBuffer
                                    (
                                        face.textureIndex,
                                        nodeAX,
                                        (int)(midScreenY - heightA * 2),
                                        nodeBX,
                                        (int)(midScreenY + heightB * 2),
                                        (int)((nodeA.y * 4 - GameState.camera3dY) * 2)
                                    );
                                }
                            }
                        }
                    }
                }

                // Floor and ceiling come first, then walls, so wall pixels land on top; characters
                // are produced only after both are done.
                DrawFloorAndCeiling(floorFogRange);
                DrawWalls(wallFogRange);

                DrawScreenBuffer(ProgramState.renderMode3d);
            }
        }

        /// <summary>
        /// Every pixel is reset to TRANSPARENT_3D, and every opaque column to INFINITY_3D so that
        /// any real shard replaces it.
        /// </summary>
        public static void ClearBuffers()
        {
            for (var i = 0; i < screenWidth; i++)
            {
                for (var j = 0; j < screenHeight; j++)
                {
                    screenBuffer[i, j] = Constant.TRANSPARENT_3D;
                }
            }

            for (var i = 0; i < ProgramState.doubleScreenX; i++)
            {
                opaqueBuffer[i] = new BufferedShard(Constant.INFINITY_3D, 0, 0, 0, 0);
            }

            // Only the slots below last frame's alphaShardIndex were written, so only those are
            // reset before the count returns to 0.
            for (var i = 0; i < GameState.alphaShardIndex; i++)
            {
                alphaBuffer[i] = new BufferedShard(Constant.INFINITY_3D, 0, 0, 0, 0);
            }

            GameState.alphaShardIndex = 0;
        }

        /// <summary>
        /// NORMAL and any unrecognised value both take the normal path.
        /// </summary>
        public static void DrawScreenBuffer(byte detailLevel)
        {
            switch (detailLevel)
            {
                case Style.DetailLevel.ANTI_ALIAS:
                    {
                        DrawScreenBufferAntiAliased();
                        break;
                    }
                case Style.DetailLevel.NORMAL:
                default:
                    {
                        DrawScreenBufferNormalDetail();
                        break;
                    }
                case Style.DetailLevel.CHUNKY:
                    {
                        DrawScreenBufferChunkyDetail();
                        break;
                    }
            }
        }

        /// <summary>
        /// All four pixels of a block pick one of 16 glyphs, but each cell can show only two
        /// colours.
        /// </summary>
        public static void DrawScreenBufferAntiAliased()
        {
            var characterSet = Constant.ANTI_ALIAS_DETAIL_3D_CHARACTERS;
            for (var i = 0; i < midScreenX; i++)
            {
                for (var j = 0; j < midScreenY; j++)
                {
                    var i2 = i * 2;
                    var j2 = j * 2;

                    // The names follow the block layout: top is the top-left pixel, bottom the
                    // bottom-left, right the top-right.
                    var top = screenBuffer[i2, j2];
                    var bottom = screenBuffer[i2, j2 + 1];
                    var right = screenBuffer[i2 + 1, j2];
                    var bottomRight = screenBuffer[i2 + 1, j2 + 1];

                    // No character is drawn for a block with no drawn pixels.
                    if (top != Constant.TRANSPARENT_3D || bottom != Constant.TRANSPARENT_3D || right != Constant.TRANSPARENT_3D || bottomRight != Constant.TRANSPARENT_3D)
                    {
                        // Undrawn pixels in a partly drawn block take the wipe colour, so they
                        // compare and draw as background.
                        if (top == Constant.TRANSPARENT_3D)
                        {
                            top = ProgramState.wipeColour;
                        }

                        if (bottom == Constant.TRANSPARENT_3D)
                        {
                            bottom = ProgramState.wipeColour;
                        }

                        if (right == Constant.TRANSPARENT_3D)
                        {
                            right = ProgramState.wipeColour;
                        }

                        if (bottomRight == Constant.TRANSPARENT_3D)
                        {
                            bottomRight = ProgramState.wipeColour;
                        }

                        // Each bit records a matching pair: 8 for the top row, 4 for the bottom
                        // row, 2 for the left column and 1 for the right column. A solid block
                        // gives 15, a block split into left and right halves gives 2 + 1 = 3, and
                        // one split into top and bottom halves gives 8 + 4 = 12.
                        var detailIndex = 0;

                        if (top == right)
                        {
                            detailIndex += 8;
                        }

                        if (bottom == bottomRight)
                        {
                            detailIndex += 4;
                        }

                        if (top == bottom)
                        {
                            detailIndex += 2;
                        }

                        if (right == bottomRight)
                        {
                            detailIndex++;
                        }

                        // The top-left and bottom-right pixels supply the two colours, and the
                        // glyph chosen by the index decides their shape.
                        Graphics2D.DrawCharacterRaw(top, bottomRight, characterSet[detailIndex], i + offsetX, j + offsetY);
                    }
                }
            }
        }

        /// <summary>
        /// Reads three pixels of each block; the bottom-right pixel is never looked at.
        /// </summary>
        public static void DrawScreenBufferNormalDetail()
        {
            for (var i = 0; i < midScreenX; i++)
            {
                for (var j = 0; j < midScreenY; j++)
                {
                    var i2 = i * 2;
                    var j2 = j * 2;

                    var top = screenBuffer[i2, j2];
                    var bottom = screenBuffer[i2, j2 + 1];
                    var right = screenBuffer[i2 + 1, j2];

                    if (top != Constant.TRANSPARENT_3D || bottom != Constant.TRANSPARENT_3D || right != Constant.TRANSPARENT_3D)
                    {
                        if (top == Constant.TRANSPARENT_3D)
                        {
                            top = ProgramState.wipeColour;
                        }

                        if (bottom == Constant.TRANSPARENT_3D)
                        {
                            bottom = ProgramState.wipeColour;
                        }

                        if (right == Constant.TRANSPARENT_3D)
                        {
                            right = ProgramState.wipeColour;
                        }

                        // When the left column is one colour, the cell is solid if the top-right
                        // also matches, and a right half block in the second colour otherwise.
                        if (top == bottom)
                        {
                            if (top == right)
                            {
                                Graphics2D.DrawCharacterRaw(top, Constant.WHITE_SQUARE, i + offsetX, j + offsetY);
                            }
                            else
                            {
                                Graphics2D.DrawCharacterRaw(top, right, Constant.RIGHT_HALF_BLOCK, i + offsetX, j + offsetY);
                            }
                        }
                        else if (top == right)
                        {
                            // The top row is one colour and the bottom-left differs, so a top half
                            // block is drawn.
                            Graphics2D.DrawCharacterRaw(top, bottom, Constant.TOP_HALF_BLOCK, i + offsetX, j + offsetY);
                        }
                        else
                        {
                            // The top-left differs from both other pixels here; the bottom-left
                            // colour is dropped and the cell shows a left and a right half.
                            Graphics2D.DrawCharacterRaw(top, right, Constant.RIGHT_HALF_BLOCK, i + offsetX, j + offsetY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the left column of each block is read, so horizontal detail is halved and each cell
        /// is either solid or split into top and bottom.
        /// </summary>
        static void DrawScreenBufferChunkyDetail()
        {
            for (var i = 0; i < midScreenX; i++)
            {
                for (var j = 0; j < midScreenY; j++)
                {
                    var i2 = i * 2;
                    var j2 = j * 2;

                    var top = screenBuffer[i2, j2];
                    var bottom = screenBuffer[i2, j2 + 1];

                    if (top != Constant.TRANSPARENT_3D || bottom != Constant.TRANSPARENT_3D)
                    {
                        if (top == Constant.TRANSPARENT_3D)
                        {
                            top = ProgramState.wipeColour;
                        }

                        if (bottom == Constant.TRANSPARENT_3D)
                        {
                            bottom = ProgramState.wipeColour;
                        }

                        if (top == bottom)
                        {
                            Graphics2D.DrawCharacterRaw(top, Constant.WHITE_SQUARE, i + offsetX, j + offsetY);
                        }
                        else
                        {
                            Graphics2D.DrawCharacterRaw(top, bottom, Constant.TOP_HALF_BLOCK, i + offsetX, j + offsetY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Off-buffer coordinates are ignored. A transparent colour is also ignored, so drawing
        /// with it never erases what is already there.
        /// </summary>
        public static void SetPixel(short colour, int screenX, int screenY)
        {
            if (screenX >= 0 && screenX < screenWidth && screenY >= 0 && screenY < screenHeight && colour != Constant.TRANSPARENT_3D)
            {
                screenBuffer[screenX, screenY] = colour;
            }
        }

        /// <summary>
        /// Both end points are included. Vertical and horizontal lines are handled first; other
        /// lines step one pixel per row or per column, whichever span is longer.
        /// </summary>
        public static void DrawLine(short colour, int startX, int startY, int endX, int endY)
        {
            if (startX == endX)
            {
                if (startY == endY)
                {
                    SetPixel(colour, startX, startY);
                }
                else
                {
                    for (int i = Math.Min(startY, endY); i <= Math.Max(startY, endY); i++)
                    {
                        SetPixel(colour, startX, i);
                    }
                }
            }
            else if (startY == endY)
            {
                for (var i = Math.Min(startX, endX); i <= Math.Max(startX, endX); i++)
                {
                    SetPixel(colour, i, startY);
                }
            }
            else
            {
                // The ends are swapped so that xDiff is positive; the steep branch still works
                // when yDiff is negative.
                if (endX < startX)
                {
                    var temp = endX;
                    endX = startX;
                    startX = temp;

                    var temp2 = endY;
                    endY = startY;
                    startY = temp2;
                }

                double xDiff = endX - startX, yDiff = endY - startY;

                // A steep line gets one pixel per row. For (0,0) to (2,6), row 3 gives x = 2 * 3 /
                // 6 = 1. When both spans are equal, the per-column branch is used.
                if (xDiff < Math.Abs(yDiff))
                {
                    for (int i = Math.Min(startY, endY); i <= Math.Max(startY, endY); i++)
                    {
                        SetPixel(colour, (int)(startX + xDiff * (i - startY) / yDiff), i);
                    }
                }
                else
                {
                    for (int i = startX; i <= endX; i++)
                    {
                        SetPixel(colour, i, (int)(startY + yDiff * (i - startX) / xDiff));
                    }
                }
            }
        }

        /// <summary>
        /// Each screen column from screenXStart (included) to screenXEnd (excluded) gets one shard.
        /// Callers pass the bottom edge as midScreenY + h, which is flipped back to a top row here,
        /// so each shard's Distance is the interpolated top row.
        /// </summary>
        public static void AddFaceToOpaqueBuffer(int textureIndex, int screenXStart, int screenYStart, int screenXEnd, int screenYEnd, int worldY)
        {
            // An input of midScreenY + 24 becomes midScreenY - 24, matching a start value of
            // midScreenY - 24.
            screenYEnd = screenHeight - screenYEnd;

            // A zero-width face becomes a single shard with texture column Texture.PIXEL; the
            // shard adder rejects off-screen columns.
            if (screenXStart == screenXEnd)
            {
                if (screenYStart == screenYEnd)
                {
                    AddShardToOpaqueBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
                else if (screenXStart >= 0 && screenXStart < screenWidth)
                {
                    AddShardToOpaqueBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
            }
            else if (screenYStart == screenYEnd)
            {
                if (screenXStart == screenXEnd)
                {
                    AddShardToOpaqueBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
                else
                {
                    // For a level top edge the texture column grows with X: from 10 to 20, column
                    // 15 samples Texture.RESOLUTION * 0.5. An end left of the start produces no
                    // shards.
                    for (int i = screenXStart; i < screenXEnd; i++)
                    {
                        if (i >= 0 && i < screenWidth)
                        {
                            double xDiff = screenXEnd - screenXStart;
                            var proportion = (i - screenXStart) / xDiff;
                            AddShardToOpaqueBuffer(screenYEnd, (int)(proportion * Texture.RESOLUTION), textureIndex, worldY, i);
                        }
                    }
                }
            }
            else
            {
                // For a sloped top edge, the top row is interpolated linearly between the two ends
                // and truncated in each column.
                double xDiff = screenXEnd - screenXStart, yDiff = screenYEnd - screenYStart;

                for (var i = screenXStart; i < screenXEnd; i++)
                {
                    if (i >= 0 && i < screenWidth)
                    {
                        var proportion = (i - screenXStart) / xDiff;
                        AddShardToOpaqueBuffer((int)(screenYStart + yDiff * (i - screenXStart) / xDiff), (int)(proportion * Texture.RESOLUTION), textureIndex, worldY, i);
                    }
                }
            }
        }

        /// <summary>
        /// Same decomposition as AddFaceToOpaqueBuffer, except that the shards go to the alpha
        /// list.
        /// </summary>
        public static void AddFaceToAlphaBuffer(int textureIndex, int screenXStart, int screenYStart, int screenXEnd, int screenYEnd, int worldY)
        {
            screenYEnd = screenHeight - screenYEnd;

            if (screenXStart == screenXEnd)
            {
                if (screenYStart == screenYEnd)
                {
                    AddShardToAlphaBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
                else if (screenXStart >= 0 && screenXStart < screenWidth)
                {
                    AddShardToAlphaBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
            }
            else if (screenYStart == screenYEnd)
            {
                if (screenXStart == screenXEnd)
                {
                    AddShardToAlphaBuffer(screenYEnd, Texture.PIXEL, textureIndex, worldY, screenXStart);
                }
                else
                {
                    for (int i = screenXStart; i < screenXEnd; i++)
                    {
                        if (i >= 0 && i < screenWidth)
                        {
                            double xDiff = screenXEnd - screenXStart;
                            var proportion = (i - screenXStart) / xDiff;
                            AddShardToAlphaBuffer(screenYEnd, (int)(proportion * Texture.RESOLUTION), textureIndex, worldY, i);
                        }
                    }
                }
            }
            else
            {
                double xDiff = screenXEnd - screenXStart, yDiff = screenYEnd - screenYStart;

                for (var i = screenXStart; i < screenXEnd; i++)
                {
                    if (i >= 0 && i < screenWidth)
                    {
                        var proportion = (i - screenXStart) / xDiff;
                        AddShardToAlphaBuffer((int)(screenYStart + yDiff * (i - screenXStart) / xDiff), (int)(proportion * Texture.RESOLUTION), textureIndex, worldY, i);
                    }
                }
            }
        }

        /// <summary>
        /// A shard is kept only if its Distance, the top row, is smaller than the stored one: a
        /// higher top means a taller and therefore nearer column. On equal values the earlier shard
        /// stays.
        /// </summary>
        static void AddShardToOpaqueBuffer(int distance, int textureX, int textureId, int height, int drawX)
        {
            if (drawX >= 0 && drawX < ProgramState.doubleScreenX && distance < opaqueBuffer[drawX].Distance)
            {
                opaqueBuffer[drawX] = new BufferedShard(distance, textureX, textureId, height, drawX);
            }
        }

        /// <summary>
        /// A shard is appended only when it lies in front of the opaque shard in its column; once
        /// 4096 are held, later shards are dropped without notice.
        /// </summary>
        static void AddShardToAlphaBuffer(int distance, int textureX, int textureId, int height, int drawX)
        {
            if (GameState.alphaShardIndex < 4096 && drawX >= 0 && drawX < ProgramState.doubleScreenX && distance < opaqueBuffer[drawX].Distance)
            {
                alphaBuffer[GameState.alphaShardIndex] = new BufferedShard(distance, textureX, textureId, height, drawX);
                GameState.alphaShardIndex++;
            }
        }

        public static void DrawWalls(int fogRange)
        {
            for (var i = 0; i < ProgramState.doubleScreenX; i++)
            {
                // Columns that still hold INFINITY_3D received no opaque shard and are skipped.
                if (opaqueBuffer[i].Distance < Constant.INFINITY_3D)
                {
                    DrawTextureShard(opaqueBuffer[i], i, fogRange);
                }
            }

            // Sorts by Distance, smallest first. With no transparent shards the range is 0 to -1,
            // so the partition loop never runs and no recursive call is made.
            SortAlphaBuffer(0, GameState.alphaShardIndex - 1);

            // Walking backwards paints the largest Distance first, which is the shortest and
            // farthest shard, so nearer transparent shards land over farther ones.
            for (var i = GameState.alphaShardIndex - 1; i >= 0; i--)
            {
                if (alphaBuffer[i].Distance < Constant.INFINITY_3D)
                {
                    var shard = alphaBuffer[i];
                    DrawTextureShard(shard, shard.DrawX, fogRange);
                }
            }
        }

        /// <summary>
        /// Sorts the inclusive range by Distance, partitioning around the first element's value.
        /// </summary>
        static void SortAlphaBuffer(int leftMostIndex, int rightMostIndex)
        {
            // ProgramState.recursion counts nested calls. At RECURSION_LIMIT the method warns,
            // resets the counter to 0 and returns, leaving that range in its current order.
            ProgramState.recursion++;
            if (ProgramState.recursion >= Constant.RECURSION_LIMIT)
            {
                ProgramUtil.Warn(ProgramState.language.GetText("errorRecursion"));
                ProgramState.recursion = 0;
                return;
            }

            int lSidePlacementPointer = leftMostIndex, rSidePlacementPointer = rightMostIndex;
            var pivotValue = alphaBuffer[leftMostIndex];

            // The pointers move inward past elements already on the correct side of the pivot,
            // then swap one misplaced pair. On exit the left part ends at rSidePlacementPointer
            // and the right part starts at lSidePlacementPointer.
            while (lSidePlacementPointer <= rSidePlacementPointer)
            {
                while (alphaBuffer[lSidePlacementPointer].Distance < pivotValue.Distance)
                {
                    lSidePlacementPointer++;
                }

                while (alphaBuffer[rSidePlacementPointer].Distance > pivotValue.Distance)
                {
                    rSidePlacementPointer--;
                }

                if (lSidePlacementPointer <= rSidePlacementPointer)
                {
                    var tempShard = alphaBuffer[lSidePlacementPointer];
                    alphaBuffer[lSidePlacementPointer] = alphaBuffer[rSidePlacementPointer];
                    alphaBuffer[rSidePlacementPointer] = tempShard;

                    lSidePlacementPointer++;
                    rSidePlacementPointer--;
                }
            }

            if (leftMostIndex < rSidePlacementPointer)
            {
                SortAlphaBuffer(leftMostIndex, rSidePlacementPointer);
            }

            if (lSidePlacementPointer < rightMostIndex)
            {
                SortAlphaBuffer(lSidePlacementPointer, rightMostIndex);
            }

            ProgramState.recursion--;
        }

        /// <summary>
        /// The shard's Distance is its top row, and the bottom row is the mirror of that about the
        /// horizon, so the column is symmetric about midScreenY before being shifted up by Height.
        /// </summary>
        public static void DrawTextureShard(BufferedShard shard, int screenX, int fogRange)
        {
            // Capping both ends to plus or minus MAX_SHARD_HEIGHT bounds the loop length for very
            // close walls. Rows still outside the buffer are dropped by SetPixel.
            var normalisedTop = CapShardHeight(shard.Distance);
            var normalisedBottom = CapShardHeight(screenHeight - shard.Distance);
            var normalisedHeight = shard.Height;

            // Top equals bottom when Distance is exactly midScreenY, a column of zero height, so
            // only one wipe-colour pixel is set.
            if (normalisedTop == normalisedBottom)
            {
                SetPixel(ProgramState.wipeColour, screenX, normalisedTop - normalisedHeight);
            }
            else
            {
                var texture = Resource.wallTextures[shard.TextureId];
                var textureX = shard.TextureX;
                for (var i = normalisedTop; i < normalisedBottom; i++)
                {
                    // The fraction down the column starts at 0 at the top. In a 20-row column, row
                    // 5 gives 0.25, which on a 32-row texture selects texture row 8.
                    var textureSampleHeight = (float)(i - normalisedTop) / (normalisedBottom - normalisedTop);

                    if (textureSampleHeight < 0)
                    {
                        textureSampleHeight = 0;
                    }

                    var textureY = (int)(textureSampleHeight * texture.height);

                    // Animated textures show their second frame while ProgramState.flash is set;
                    // both indices wrap by the texture size.
                    var colour = texture.animated && ProgramState.flash ? texture.secondFrame[textureX % texture.width, textureY % texture.height]
                        : texture.bitmap[textureX % texture.width, textureY % texture.height];

                    // Transparent texels are skipped so that what lies beneath shows through.
                    if (colour != Constant.TRANSPARENT_3D)
                    {
                        // With fog on, GetDitherState decides whether this pixel shows the wipe
                        // colour instead of the texel. The first argument is the row plus a parity
                        // taken from the camera position. The second is the column height plus
                        // (screenX + textureX) mod 8, so short, far columns fog completely.
                        SetPixel(
                            ProgramState.fogOn3d && GetDitherState(i + (int)(GameState.camera3dX + GameState.camera3dZ + GameState.camera3dAngleY) % 2, (normalisedBottom - normalisedTop) + (screenX + textureX) % 8, fogRange) ? ProgramState.wipeColour : colour,
                            screenX,
                            i - normalisedHeight
                        );
                    }
                }
            }
        }

        /// <summary>
        /// y is measured from midScreenY. Below offset the result is true, from offset +
        /// DITHER_HEIGHT upward it is false, and in between it is a DITHER_PATTERN entry. With
        /// midScreenY 50 and offset 10, a wall column 43 rows tall gives -7 and is fogged.
        /// </summary>
        public static bool GetDitherState(int x, int y, int offset)
        {
            y -= midScreenY;

            if (y < offset)
            {
                return true;
            }
            else if (y >= offset + Constant.DITHER_HEIGHT)
            {
                return false;
            }

            // A negative x is mirrored so the pattern column index cannot be negative.
            if (x < 0)
            {
                x = -x;
            }

            // Here y - offset already lies between 0 and DITHER_HEIGHT - 1.
            return Constant.DITHER_PATTERN[(y - offset) % Constant.DITHER_HEIGHT, x % Constant.DITHER_WIDTH];
        }

        static int CapShardHeight(int shardHeight)
        {
            if (shardHeight < -Constant.MAX_SHARD_HEIGHT)
            {
                return -Constant.MAX_SHARD_HEIGHT;
            }
            else if (shardHeight > Constant.MAX_SHARD_HEIGHT)
            {
                return Constant.MAX_SHARD_HEIGHT;
            }

            return shardHeight;
        }

        /// <summary>
        /// Atan2 of the camera-minus-point vector gives the direction from the point back to the
        /// camera, hence the extra 180. Note that the X difference is the first Atan2 argument.
        /// </summary>
        public static double AngleTo3D(Coordinates3D coordinates3D)
        {
            return MathsUtil.WrapValue(Math.Atan2(GameState.camera3dX - coordinates3D.X, GameState.camera3dZ - coordinates3D.Z) * Constant.RADS_TO_DEGS - GameState.camera3dAngleY - 180);
        }

        /// <summary>
        /// Each screen row below the horizon maps to a line across the map between two far points.
        /// The same map hit is mirrored above the horizon for the ceiling.
        /// </summary>
        public static void DrawFloorAndCeiling(int fogRange)
        {
            // The tile arrays are indexed [row, column], so dimension 1 bounds the first map
            // coordinate and dimension 0 the second.
            int maxTileX = GameState.floor3dTiles.GetLength(1), maxTileY = GameState.floor3dTiles.GetLength(0);
            var cameraX = GameState.camera3dX + Constant.WORLD_UNIT_SIZE / 2;
            var cameraZ = GameState.camera3dZ + Constant.WORLD_UNIT_SIZE / 2;

            // The two view edges sit a fixed radian offset either side of the heading, after
            // adding FLAT_RENDER_COMPENSATION degrees.
            var farAngleA = (GameState.camera3dAngleY + Constant.FLAT_RENDER_COMPENSATION) * Constant.DEGS_TO_RADS - 0.5853975;
            var farAngleB = (GameState.camera3dAngleY + Constant.FLAT_RENDER_COMPENSATION) * Constant.DEGS_TO_RADS + 0.5853975;

            // The values named X are built around cameraZ and those named Z around cameraX. The
            // code below uses these names consistently, so drawX selects the tile column.
            var farA_X = cameraZ + Math.Cos(farAngleA) * Constant.MAX_FLAT_DIST;
            var farA_Z = cameraX + Math.Sin(farAngleA) * Constant.MAX_FLAT_DIST;
            var farB_X = cameraZ + Math.Cos(farAngleB) * Constant.MAX_FLAT_DIST;
            var farB_Z = cameraX + Math.Sin(farAngleB) * Constant.MAX_FLAT_DIST;

            // i counts rows below the horizon. Rows 0 and 1 are skipped; at i = 0, sampleDepth
            // would be zero and the divisions below would have no finite result.
            for (var i = 2; i <= midScreenY; i++)
            {
                // Scaling the far offset by 1 / sampleDepth pushes rows near the horizon farther
                // out. With midScreenY 50, row 50 reaches MAX_FLAT_DIST and row 25 reaches twice
                // that.
                var sampleDepth = (double)i / midScreenY;

                var horizonX = (farA_X - cameraZ) / sampleDepth + cameraZ;
                var horizonZ = (farA_Z - cameraX) / sampleDepth + cameraX;

                var horizonW_X = (farB_X - cameraZ) / sampleDepth + cameraZ;
                var horizonW_Z = (farB_Z - cameraX) / sampleDepth + cameraX;

                for (var j = 0; j < screenWidth; j++)
                {
                    // Each column samples a point this fraction of the way from the left edge line
                    // to the right one.
                    var proportionX = (double)j / screenWidth;

                    var drawX = (horizonW_X - horizonX) * proportionX + horizonX;
                    var drawZ = (horizonW_Z - horizonZ) * proportionX + horizonZ;


                    // Points outside the tile map leave the pixel untouched.
                    if (drawX >= 0 && drawZ >= 0 && drawX < maxTileX * Constant.WORLD_UNIT_SIZE && drawZ < maxTileY * Constant.WORLD_UNIT_SIZE)
                    {
                        var tileX = (int)(drawX / Constant.WORLD_UNIT_SIZE);
                        var tileY = (int)(drawZ / Constant.WORLD_UNIT_SIZE);

                        var floorId = GameState.floor3dTiles[tileY, tileX];
                        var ceilingId = GameState.ceiling3dTiles[tileY, tileX];

                        // Floors use the inverse of the wall fog. Here screenHeight - 2i minus
                        // midScreenY equals midScreenY - 2i, which is large near the horizon, so
                        // GetDitherState returns false there and those rows are fogged, while rows
                        // near the bottom keep their texture.
                        if (ProgramState.fogOn3d && !GetDitherState(j + (int)((GameState.camera3dX + GameState.camera3dZ + GameState.camera3dAngleY) % 2), screenHeight - (i * 2), fogRange))
                        {
                            // A tile id of 0 means this tile has no floor, and likewise below for
                            // the ceiling.
                            if (floorId > 0)
                            {
                                SetPixel(ProgramState.wipeColour, j, i + midScreenY);
                            }

                            if (ceilingId > 0)
                            {
                                SetPixel(ProgramState.wipeColour, j, midScreenY - i);
                            }

                            // A fogged pixel never samples a texture.
                            continue;
                        }

                        if (floorId > 0)
                        {
                            // The position inside the tile as a fraction from 0 to 1; it is
                            // non-negative because drawX and drawZ passed the bounds check.
                            var sampleX = drawX % Constant.WORLD_UNIT_SIZE / Constant.WORLD_UNIT_SIZE;
                            var sampleY = drawZ % Constant.WORLD_UNIT_SIZE / Constant.WORLD_UNIT_SIZE;
                            var floorTexture = Resource.floorTextures[floorId];
                            int screenSampleX, screenSampleY;

                            if (floorTexture.animated)
                            {
                                // C# % keeps the sign of the dividend, so a negative scroll offset
                                // can leave a negative fraction; Math.Abs keeps the texel index
                                // non-negative.
                                sampleX = (sampleX + GameState.animatedFlatSampleU) % 1;
                                sampleY = (sampleY + GameState.animatedFlatSampleV) % 1;

                                screenSampleX = (int)Math.Abs(sampleX * Texture.RESOLUTION);
                                screenSampleY = (int)Math.Abs(sampleY * Texture.RESOLUTION);
                            }
                            else
                            {
                                screenSampleX = (int)(sampleX * Texture.RESOLUTION);
                                screenSampleY = (int)(sampleY * Texture.RESOLUTION);
                            }

                            // At i = midScreenY this targets row screenHeight, one past the
                            // buffer, and SetPixel drops it.
                            SetPixel(floorTexture.bitmap[screenSampleX, screenSampleY], j, i + midScreenY);
                        }

                        // The ceiling reuses the same map point with its own texture and is drawn
                        // the same number of rows above the horizon.
                        if (ceilingId > 0)
                        {
                            var sampleX = drawX % Constant.WORLD_UNIT_SIZE / Constant.WORLD_UNIT_SIZE;
                            var sampleY = drawZ % Constant.WORLD_UNIT_SIZE / Constant.WORLD_UNIT_SIZE;
                            var ceilingTexture = Resource.ceilingTextures[ceilingId];
                            int screenSampleX, screenSampleY;

                            if (ceilingTexture.animated)
                            {
                                sampleX = (sampleX + GameState.animatedFlatSampleU) % 1;
                                sampleY = (sampleY + GameState.animatedFlatSampleV) % 1;

                                screenSampleX = (int)Math.Abs(sampleX * Texture.RESOLUTION);
                                screenSampleY = (int)Math.Abs(sampleY * Texture.RESOLUTION);
                            }
                            else
                            {
                                screenSampleX = (int)(sampleX * Texture.RESOLUTION);
                                screenSampleY = (int)(sampleY * Texture.RESOLUTION);
                            }

                            SetPixel(ceilingTexture.bitmap[screenSampleX, screenSampleY], j, midScreenY - i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses ProgramState's screen size, not this class's doubled buffer. After wrapping, angles
        /// between 70 and 290 return -ProgramState.screenWidth, a column left of the screen.
        /// </summary>
        public static int GetDrawX(int pointX, int pointZ, int cameraX, int cameraZ, double cameraAngleY)
        {
            double angleTo3DPoint = MathsUtil.WrapValue((Math.Atan2(cameraX - pointX, cameraZ - pointZ) * Constant.RADS_TO_DEGS) - cameraAngleY);
            double horizontalPositionAllowance = Math.Sin(angleTo3DPoint * Constant.DEGS_TO_RADS);

            if (angleTo3DPoint > 70 && angleTo3DPoint < 290)
            {
                return -ProgramState.screenWidth;
            }

            // For an angle of 30 the sine is 0.5 and the result is midScreenX - 45; for 330 it is
            // midScreenX + 45.
            return (int)(ProgramState.midScreenX - (horizontalPositionAllowance * 90));
        }
    }
}
