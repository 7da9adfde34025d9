/*
 * Intro and outro videos, with NONE for no video.
 */
using UnityEngine;
using UnityEngine.Events;

public enum RoomVideos
{
    INTRO,
    OUTRO,
    NONE
}
