[playlist]
File1=http://example.com/stream?id=7&fmt=mp3
Title1=Radio & Talk
Length1=-1
Title2=Second Song
File2=song2.mp3
Length2=180
NumberOfEntries=2
Version=2
