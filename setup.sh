#!/bin/bash
# Installs what is missing for the 32-bit runtime: Debian's Mono (class libraries) and its
# 32-bit build, unpacked in .mono32/ with a config that points at its own native libraries.
set -e
cd "$(dirname "$0")"
case "$(uname -m)" in
	x86_64 | i?86) arch=i386 ;;
	aarch64 | arm*) arch=armhf ;;
	*) echo "setup.sh: $(uname -m) runs no 32-bit code that Debian's Mono is built for" >&2; exit 1 ;;
esac
packages="mono-devel libc6:$arch libgcc-s1:$arch zlib1g:$arch libgssapi-krb5-2:$arch"
if ! dpkg -s $packages >/dev/null 2>&1; then
	dpkg --add-architecture $arch
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
root=$PWD/.mono32
if [ ! -x "$root/usr/bin/mono-sgen" ]; then
	rm -rf "$root" && mkdir -p "$root/debs"
	(cd "$root/debs" && { apt-get download mono-runtime-sgen:$arch mono-runtime-common:$arch ||
		{ apt-get update && apt-get download mono-runtime-sgen:$arch mono-runtime-common:$arch; }; })
	for deb in "$root"/debs/*.deb; do dpkg -x "$deb" "$root"; done
	sed "s|\$mono_libdir|$root/usr/lib|g" "$root/etc/mono/config" >"$root/config"
fi
