using System;
using System.Collections.Generic;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge;

/// <summary>
/// Per-drag preview session. Caches <see cref="SKPath"/> outlines keyed on entity reference identity.
/// Survives across calls within a single drag and disposes its cached outlines when disposed.
/// </summary>
public sealed class WrapEdgePreviewSession : IDisposable
{
    private readonly Dictionary<Entity, SKPath> mOutlineCache = new Dictionary<Entity, SKPath>();

    private bool mDisposed;

    /// <summary>
    /// Number of outline entries currently cached. Exposed for testing.
    /// </summary>
    internal int OutlineCacheCount => mOutlineCache.Count;

    /// <summary>
    /// Returns the cached <see cref="SKPath"/> for the entity, building it on cache miss.
    /// Caller MUST NOT dispose the returned path — the session owns its lifetime.
    /// </summary>
    public SKPath GetOutline(Entity entity)
    {
        // Checked before the argument, so a disposed session throws ObjectDisposedException even
        // for a null entity.
        if (mDisposed)
        {
            throw new ObjectDisposedException(nameof(WrapEdgePreviewSession));
        }

        if (entity == null)
        {
            throw new ArgumentNullException(nameof(entity));
        }

        if (mOutlineCache.TryGetValue(entity, out SKPath cached))
        {
            return cached;
        }

        // Whatever the builder returns is cached, null included, and the session owns it until
        // Dispose.
        SKPath outline = WrapEdgePathBuilder.BuildOutline(entity);
        mOutlineCache[entity] = outline;
        return outline;
    }

    /// <summary>
    /// Disposes every cached outline and clears the cache. Safe to call multiple times.
    /// </summary>
    public void Dispose()
    {
        if (mDisposed)
        {
            return;
        }

        // Set first, so a repeat call returns early and GetOutline throws from here on.
        mDisposed = true;

        foreach (SKPath path in mOutlineCache.Values)
        {
            path?.Dispose();
        }

        mOutlineCache.Clear();
    }
}
