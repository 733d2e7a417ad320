/*
 * Groups animation definitions by cue, with each cue holding a random collection of alternatives,
 * alongside the sort layer for the visual. The copy constructor shares the other object's
 * dictionary and does not clone it, so changes to the collections show in both.
 */
using GalraLin;
using System;
using System.Collections.Generic;
using VisualCore.Animation;

namespace VisualCore.Definitions
{
    public class VisualDefinition : EventfulDefinition, IDisposable
    {
        public Dictionary<Cue, RandomCollection<AnimationDefinition>> Animations { get; private set; } = new Dictionary<Cue, RandomCollection<AnimationDefinition>>();
        public SortLayer SortLayer { get; private set; }

        public VisualDefinition(IEnumerable<AnimationDefinition> animations, SortLayer sortLayer) :base ()
        {
            foreach (AnimationDefinition animationDefinition in animations)
            {
                // Definitions that share a cue land in the same collection, in input order.
                if (Animations.TryGetValue(animationDefinition.Cue, out RandomCollection<AnimationDefinition> animationList) == false)
                {
                    animationList = new RandomCollection<AnimationDefinition>();
                    Animations.Add(animationDefinition.Cue, animationList);
                }
                animationList.Add(animationDefinition);
            }
            SortLayer = sortLayer;
        }

        public VisualDefinition(VisualDefinition other) : base()
        {
            Animations = other.Animations;
            SortLayer = other.SortLayer;
        }
    }
}
