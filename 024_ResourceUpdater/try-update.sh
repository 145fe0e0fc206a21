#!/bin/bash
# Tries ResourceUpdater's Simulate and Update here: copies the Xceed.Grid stand-in (version 0.0.0.0) into a GAC
# folder named for the product's public key token under a prefix, writes a small VS2005 project that uses it,
# then starts the program with MONO_GAC_PREFIX set to that prefix. Usage: bash 024_ResourceUpdater/try-update.sh [DIR]
set -e
cd "$(dirname "$0")/.."
DIR=${1:-/tmp/resourceupdater-try}
GAC=$DIR/lib/mono/gac/Xceed.Grid/0.0.0.0__ba83ff368b7563c6
REF="Xceed.Grid, Version=3.0.100.0, Culture=neutral, PublicKeyToken=ba83ff368b7563c6"
dotnet build -v q -nologo stubs/Xceed.Grid/Xceed.Grid.csproj
dotnet build -v q -nologo 024_ResourceUpdater/ResourceUpdater.csproj
mkdir -p "$GAC" "$DIR/sample"
cp stubs/Xceed.Grid/bin/Debug/net48/Xceed.Grid.dll "$GAC/"
cat > "$DIR/sample/App.csproj" <<XML
<Project><ItemGroup><Reference Include="$REF" /></ItemGroup>
<ItemGroup><EmbeddedResource Include="MainForm.resx" /><EmbeddedResource Include="Other.resx" /></ItemGroup></Project>
XML
echo "<root><data name=\"grid1\" type=\"Xceed.Grid.GridControl, $REF\"><value>x</value></data></root>" > "$DIR/sample/MainForm.resx"
echo '<root><data name="label1"><value>Hello</value></data></root>' > "$DIR/sample/Other.resx"
echo "Browse to $DIR/sample/App.csproj; the version box must hold 0.0.0.0."
if [ -z "$DISPLAY" ]; then RUN="xvfb-run -a"; fi
MONO_GAC_PREFIX=$DIR MONO_IOMAP=all $RUN mono 024_ResourceUpdater/bin/Debug/net48/ResourceUpdater.exe
