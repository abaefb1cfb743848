#!/usr/bin/env bash
# Makes what the version host serves (the stand-in of the game's version server): the bundles in
# the engine stand-in's format (UTF-8 text, one asset name a line), encrypted with DES-CBC as
# ModuleSceneLoader.DecryptData decrypts them (its key as both key and IV, PKCS7 padding), a
# placeholder apk, and the version files with each file's MD5 as ModuleHotUpdate writes it.
set -euo pipefail
cd "$(dirname "$0")"
key=$(printf '<DESKEY>' | xxd -p)
files=pritevo/files
mkdir -p "$files" pritevo/windows pritevo/android

bundle() { # name, asset names...
    local name=$1
    shift
    printf '%s\n' "$@" | sed '/^$/d' > "/tmp/bundle.$name"
    openssl enc -provider legacy -provider default -des-cbc -K "$key" -iv "$key" -in "/tmp/bundle.$name" -out "$files/$name"
    rm "/tmp/bundle.$name"
}

bundle public_asset ""
for scene in Menu Tetris Tank Poker; do
    lower=$(echo "$scene" | tr 'A-Z' 'a-z')
    bundle "${lower}_asset" ""
    bundle "$lower" "$scene"
done
bundle landmine_asset block_1 block_2 block_3 block_4 block_5 block_6 block_7 block_8 block_10 block_11 block_12 \
    block_21 block_22 tool_normal_dig tool_press_dig tool_normal_flag tool_press_flag
bundle landmine Landmine
echo "placeholder apk" > "$files/pritevo.apk"

sources='"sources": [{"name": "default", "path": "http://version.example/pritevo/files/"}]'
entries=""
for name in public_asset menu_asset menu tetris_asset tetris tank_asset tank landmine_asset landmine poker_asset poker; do
    md5=$(md5sum "$files/$name" | cut -d' ' -f1 | tr 'a-f' 'A-F')
    entries="$entries${entries:+, }{\"name\": \"$name\", \"path\": \"$name\", \"md5\": \"$md5\"}"
done
printf '{%s, "files": [%s]}\n' "$sources" "$entries" > pritevo/windows/version_default.json
printf '{"app": {"version": "1.0.1", "path": "pritevo.apk"}, %s}\n' "$sources" > pritevo/android/version_default.json
