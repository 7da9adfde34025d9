/*
 * Holds one photo's bytes, split into fixed-size parts, and tracks which parts are present. A
 * sender uses it to slice a finished image into messages, and a receiver uses it to rebuild the
 * image piece by piece. The first constructor wraps existing bytes with every part marked present.
 * The second allocates an empty buffer of the announced size with no part present, which SetPart
 * then fills. Completeness, Complete and MissingParts all read the same bit array, and setting
 * StoragePath raises StoragePathSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotoData {
    private string uuid;
    private byte[] rawData;
    private int partSize;
    private string storagePath;

    /// <summary>
    /// One bit per part, indexed by part id; its length is TotalParts at construction.
    /// </summary>
    private BitArray completedParts;

    public PhotoData(byte[] rawData, int partSize) {
        this.uuid = UuidHelper.NewUuid();
        this.rawData = rawData;
        this.partSize = partSize;
        this.completedParts = new BitArray(TotalParts);
        this.completedParts.SetAll(true);
    }

    public PhotoData(string uuid, int partSize, int totalBytes) {
        this.uuid = uuid;
        this.rawData = new byte[totalBytes];
        this.partSize = partSize;
        this.completedParts = new BitArray(TotalParts);
        this.completedParts.SetAll(false);
    }

    public void SetPart(PhotoDataMessage photoData) {
        if (photoData.data == null || photoData.dataId < 0 || photoData.dataId >= TotalParts) {
            Debug.LogWarning("Ignoring photo part " + photoData.dataId + " of " + uuid + ": part index out of range");
            return;
        }

        // Part n starts at n × partSize. The checks below reject a payload longer than a part, or
        // one running past the buffer end: for example, 600 bytes at part 2 of a 2500-byte photo
        // with 1000-byte parts (2000 + 600 > 2500).
        var startIndex = photoData.dataId * partSize;
        if (photoData.data.Length > partSize || photoData.data.Length > rawData.Length - startIndex) {
            Debug.LogWarning("Ignoring photo part " + photoData.dataId + " of " + uuid + ": part size out of range");
            return;
        }

        for (var i = 0; i < photoData.data.Length; i++) {
            rawData[startIndex + i] = photoData.data[i];
        }

        completedParts[photoData.dataId] = true;
    }

    public PhotoDataMessage GetPart(int partId) {
        var startIndex = partSize * partId;
        // The last part is shorter when the size is not a multiple of partSize: 2500 bytes with
        // 1000-byte parts gives part 2 a length of min(1000, 500) = 500.
        var thisPartSize = Math.Min(partSize, rawData.Length - startIndex);

        var slice = new byte[thisPartSize];
        Array.Copy(rawData, startIndex, slice, 0, thisPartSize);

        return new PhotoDataMessage {
            uuid = uuid,
            data = slice,
            dataId = partId,
            totalBytes = rawData.Length
        };
    }

    public String StoragePath {
        get => storagePath;
        set {
            storagePath = value;
            StoragePathSet?.Invoke(this, new EventArgs());
        }
    }

    public List<int> MissingParts {
        get {
            var parts = TotalParts;
            var toReturn = new List<int>(parts);
            for (var i = 0; i < parts; i++) {
                if (!completedParts[i]) {toReturn.Add(i);}
            }

            return toReturn;
        }
    }

    public float Completeness {
        get {
            var parts = TotalParts;
            var completeParts = 0;
            for (var i = 0; i < parts; i++) {
                if (completedParts[i]) {completeParts++;}
            }

            return completeParts/(float) parts;
        }
    }

    public bool Complete {
        get {
            var parts = TotalParts;
            for (var i = 0; i < parts; i++) {
                if (!completedParts[i]) {return false;}
            }

            return true;
        }
    }

    /// <summary>
    /// Ceiling division: 2500 / 1000 = 2, plus 1 for the remainder, gives 3 parts; 2000 bytes gives
    /// exactly 2.
    /// </summary>
    public int TotalParts => (rawData.Length / partSize) + (rawData.Length % partSize == 0 ? 0 : 1);

    public string UUID => uuid;

    public byte[] RawData => rawData;

    public event EventHandler StoragePathSet;
}
