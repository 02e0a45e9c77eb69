#!/bin/bash
# Stand-in for Xamarin.Android's resource build: Debian's aapt compiles the app's manifest and
# Resources/ against the framework stand-in beside this file, and its R.txt becomes the C# class
# Resource (file-based names keep their file's case, as Xamarin does).
# Usage: aapt.sh APP_PROJECT_DIR OUTPUT_DIR NAMESPACE
set -e
app=$1 out=$2 ns=$3 here=$(dirname "$0")
command -v aapt >/dev/null || { apt-get update -qq && apt-get install -y -qq aapt; } >/dev/null
rm -rf "$out/res" "$out/gen" && mkdir -p "$out/res" "$out/gen"
aapt package -f -x -M "$here/framework/AndroidManifest.xml" -S "$here/framework/res" -F "$out/framework.apk"
names=
for f in "$app"/Resources/*/*; do
  d=$(basename "$(dirname "$f")") b=$(basename "$f"); n=${b%.*} e=${b##*.}
  [ "$e" = axml ] && e=xml
  mkdir -p "$out/res/$d" && cp "$f" "$out/res/$d/${n,,}.$e" && names="$names ${n,,}=$n"
done
aapt package -f -m -M "$app/Properties/AndroidManifest.xml" -S "$out/res" -I "$out/framework.apk" \
  -J "$out/gen" --output-text-symbols "$out/gen"
awk -v ns="$ns" -v names="$names" '
BEGIN { n = split(names, a, " "); for (i = 1; i <= n; i++) { split(a[i], p, "="); file[p[1]] = p[2] }
        print "namespace " ns "\n{\n    public partial class Resource\n    {" }
{ k = ($2 != "id" && $3 in file) ? file[$3] : $3
  print "        public partial class " toupper(substr($2, 1, 1)) substr($2, 2) " { public const int " k " = " $4 "; }" }
END { print "    }\n}" }' "$out/gen/R.txt" > "$out/Resource.Designer.cs"
